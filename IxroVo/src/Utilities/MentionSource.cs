namespace IxroVo.Utilities
{
    /// <summary>
    /// A source of potential mentions in a text control.
    /// </summary>
    public class MentionSource
    {
        /// <summary>
        /// Gets the potential mention's name.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Gets the potential mention's person photo URL, if available.
        /// </summary>
        public string PhotoUrl { get; }
        /// <summary>
        /// Gets the potential mention's email address, if available.
        /// </summary>
        public string Email { get; }
        /// <summary>
        /// Gets the potential mention's campus if they have one.
        /// </summary>
        public string CampusName { get; }
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MentionSource"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="name">The name of the mention source</param>
        /// <param name="photoUrl">The photo URL.</param>
        /// <param name="email">The email.</param>
        /// <param name="campusName">Name of the campus.</param>
        public MentionSource(string identifier, string name, string photoUrl, string email, string campusName)
        {
            // All fields are stored as given without checks; photo, email and campus may be null
            // when unknown.
            Identifier = identifier;
            Name = name;
            PhotoUrl = photoUrl;
            Email = email;
            CampusName = campusName;
        }
    }
}

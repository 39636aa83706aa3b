namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// Specifies which checkin label type a <see cref="Rock.Model.BinaryFile"/> is used for
    /// </summary>
    public enum LabelType
    {
        /// <summary>
        /// Prints a label with information about the family
        /// </summary>
        Family = 0,

        /// <summary>
        /// Prints a label with information about an individual person
        /// </summary>
        Person = 1,

        /// <summary>
        /// Prints a label with information about the person's check-in and the location that they checked in to.
        /// </summary>
        Attendance = 2,

        /// <summary>
        /// Prints a label that the parent can use for checking out. It has information abouth the security code,
        /// location, and schedule of the person that they are checking out.
        /// </summary>
        Checkout = 3
    }
}

namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// Defines the type of search to perform when searching by phone number.
    /// </summary>
    public enum PhoneSearchMode
    {
        /// <summary>
        /// Searches by checking if the phone number contains the entered number.
        /// </summary>
        Contains = 0,

        /// <summary>
        /// Searches by checking if the phone number ends with the entered number.
        /// </summary>
        EndsWith = 1
    }
}

namespace IxroVo.Utilities.CheckIn
{
    /// <summary>
    /// Thrown when the check-in session lacks what the next step needs; its message is shown
    /// to the person on the error screen.
    /// </summary>
    public class InvalidCheckInStateException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCheckInStateException"/> class.
        /// </summary>
        /// <param name="message">The message shown to the person.</param>
        public InvalidCheckInStateException( string message )
            : base( message )
        {
        }
    }
}

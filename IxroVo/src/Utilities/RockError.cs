using IxroVo.Constants;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Turns error codes into the messages shown to the person.
    /// </summary>
    public static class RockError
    {
        /// <summary>
        /// Gets the message of an error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>The message.</returns>
        public static string GetMessageFromErrorCode( RockErrorCode errorCode )
        {
            switch ( errorCode )
            {
                case RockErrorCode.NoServerResponse:
                    return "Unable to connect to the server. Please check your internet connection and try again.";

                case RockErrorCode.InvalidBlockActionRequest:
                    return "The request could not be completed. Please try again.";

                default:
                    return "An unexpected error occurred.";
            }
        }
    }
}

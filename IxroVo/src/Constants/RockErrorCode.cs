namespace IxroVo.Constants
{
    /// <summary>
    /// The errors the application can show by code.
    /// </summary>
    public enum RockErrorCode
    {
        /// <summary>The server did not answer.</summary>
        NoServerResponse = 1,

        /// <summary>The server refused a block action request.</summary>
        InvalidBlockActionRequest = 2
    }
}

namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// Specifies the format of the Barcode Field.
    /// </summary>
    public enum BarcodeFormat
    {
        /// <summary>
        /// QR Code format.
        /// </summary>
        QRCode = 0,

        /// <summary>
        /// Code128 format.
        /// </summary>
        Code128 = 1
    }
}

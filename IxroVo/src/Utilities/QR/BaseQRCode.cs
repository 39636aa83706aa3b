using SkiaSharp.Views.Maui.Controls;
using QRCoder;

namespace IxroVo.Utilities.QR
{
    /// <summary>
    /// A canvas that encodes its content as a QR code; subclasses paint <c>data</c>.
    /// </summary>
    public abstract class BaseQRCode : SKCanvasView
    {
        /// <summary>
        /// The backing property for <see cref="Content"/>.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create( nameof( Content ), typeof( string ), typeof( BaseQRCode ), null, propertyChanged: ( b, o, n ) => ( ( BaseQRCode ) b ).Encode() );

        /// <summary>
        /// The backing property for <see cref="Color"/>.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create( nameof( Color ), typeof( Color ), typeof( BaseQRCode ), Colors.Black, propertyChanged: ( b, o, n ) => ( ( BaseQRCode ) b ).InvalidateSurface() );

        /// <summary>
        /// The modules of the encoded content, read by subclasses when painting.
        /// </summary>
        private QRCodeData data = new QRCodeData();

        private ECCLevel _level = ECCLevel.M;

        /// <summary>
        /// Gets or sets the text encoded in the code.
        /// </summary>
        public string Content
        {
            get => ( string ) GetValue( ContentProperty );
            set => SetValue( ContentProperty, value );
        }

        /// <summary>
        /// Gets or sets the color of the dark modules.
        /// </summary>
        public Color Color
        {
            get => ( Color ) GetValue( ColorProperty );
            set => SetValue( ColorProperty, value );
        }

        /// <summary>
        /// Gets or sets how much of the code can be damaged and still be read.
        /// </summary>
        public ECCLevel Level
        {
            get => _level;
            set
            {
                _level = value;
                Encode();
            }
        }

        private void Encode()
        {
            data = new QRCodeData();

            if ( !string.IsNullOrEmpty( Content ) )
            {
                using var generator = new QRCodeGenerator();
                using var encoded = generator.CreateQrCode( Content, ( QRCodeGenerator.ECCLevel ) ( int ) _level );
                data.ModuleMatrix.AddRange( encoded.ModuleMatrix );
            }

            InvalidateSurface();
        }
    }
}

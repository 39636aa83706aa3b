using System.Collections;

namespace IxroVo.Utilities.QR
{
    /// <summary>
    /// The modules of a QR code: one row of dark (<c>true</c>) and light modules per line,
    /// with a quiet zone of four modules around the code.
    /// </summary>
    public class QRCodeData
    {
        /// <summary>
        /// Gets the rows of modules.
        /// </summary>
        public List<BitArray> ModuleMatrix { get; } = new List<BitArray>();
    }

    /// <summary>
    /// How much of a QR code can be damaged and still be read.
    /// </summary>
    public enum ECCLevel
    {
        /// <summary>About 7%.</summary>
        L = 0,

        /// <summary>About 15%.</summary>
        M = 1,

        /// <summary>About 25%.</summary>
        Q = 2,

        /// <summary>About 30%.</summary>
        H = 3
    }
}

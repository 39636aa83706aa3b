using System;

namespace IxroVo.Constants
{
    /// <summary>
    /// Constants that identify when particular rework features were introduced into the Rock app.
    /// </summary>
    internal class VersionIdentifiers
    {
        /// <summary>
        /// A four-part version: major 1, minor 16, build 6, revision 10.
        /// </summary>
        public static readonly Version MOBILE_STYLE_REWORK_VERSION = new Version( 1, 16, 6, 10 );
    }
}

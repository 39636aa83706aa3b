/*
 * Holds a static string-to-integer map that any caller can read.
 */
using System.Collections.Generic;

namespace IxroVo.Fonts
{
    public static partial class MaterialDesignIcons
    {
        /// <summary>
        /// Only this class can replace the map, but callers can still change its entries.
        /// </summary>
        public static Dictionary<string, int> CharacterMap { get; private set; }
    }
}

/*
 * Exposes one process-wide, mutable list of strings shared by all callers.
 */
using System.Collections.Generic;

public static class AdditionalFontsHelper
{
    /// <summary>
    /// Starts empty, and since it is not readonly, the list itself can be replaced.
    /// </summary>
    public static List<string> AdditionalFonts = new List<string>();
}

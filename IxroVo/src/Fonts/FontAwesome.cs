using System.Collections.Generic;

namespace IxroVo.Fonts
{
    /// <summary>
    /// The Font Awesome 5 glyphs the application's views name, by icon class.
    /// </summary>
    public static class FontAwesome
    {
        /// <summary>
        /// Gets the glyphs of the regular set.
        /// </summary>
        public static IReadOnlyDictionary<string, char> RegularCharacterMap { get; } = new Dictionary<string, char>
        {
            ["bell"] = '\uf0f3',
            ["bell-slash"] = '\uf1f6',
            ["check-circle"] = '\uf058',
            ["circle"] = '\uf111',
            ["comment"] = '\uf075',
            ["dot-circle"] = '\uf192',
            ["envelope"] = '\uf0e0',
            ["file-alt"] = '\uf15c',
            ["image"] = '\uf03e',
            ["sticky-note"] = '\uf249',
            ["times-circle"] = '\uf057',
            ["trash-alt"] = '\uf2ed',
            ["user"] = '\uf007',
            ["window-close"] = '\uf410',
        };

        /// <summary>
        /// Gets the glyphs of the solid set.
        /// </summary>
        public static IReadOnlyDictionary<string, char> SolidCharacterMap { get; } = new Dictionary<string, char>
        {
            ["arrow-up"] = '\uf062',
            ["bell"] = '\uf0f3',
            ["bell-slash"] = '\uf1f6',
            ["bolt"] = '\uf0e7',
            ["camera"] = '\uf030',
            ["check"] = '\uf00c',
            ["check-circle"] = '\uf058',
            ["chevron-down"] = '\uf078',
            ["chevron-left"] = '\uf053',
            ["chevron-right"] = '\uf054',
            ["circle"] = '\uf111',
            ["comment"] = '\uf075',
            ["dot-circle"] = '\uf192',
            ["ellipsis-h"] = '\uf141',
            ["envelope"] = '\uf0e0',
            ["file-alt"] = '\uf15c',
            ["filter"] = '\uf0b0',
            ["home"] = '\uf015',
            ["image"] = '\uf03e',
            ["list"] = '\uf03a',
            ["lock"] = '\uf023',
            ["pause"] = '\uf04c',
            ["pencil-alt"] = '\uf303',
            ["phone"] = '\uf095',
            ["play"] = '\uf04b',
            ["plug"] = '\uf1e6',
            ["plus"] = '\uf067',
            ["search"] = '\uf002',
            ["sliders-h"] = '\uf1de',
            ["sticky-note"] = '\uf249',
            ["sync"] = '\uf021',
            ["times"] = '\uf00d',
            ["times-circle"] = '\uf057',
            ["trash-alt"] = '\uf2ed',
            ["user"] = '\uf007',
            ["user-check"] = '\uf4fc',
            ["user-friends"] = '\uf500',
            ["window-close"] = '\uf410',
        };

        /// <summary>
        /// Gets the glyphs of the brands set.
        /// </summary>
        public static IReadOnlyDictionary<string, char> BrandsCharacterMap { get; } = new Dictionary<string, char>();
    }
}

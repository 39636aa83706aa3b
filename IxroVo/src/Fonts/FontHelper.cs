/*
 * Turns a CSS-style icon class name into a font family name and the glyph string to draw with that
 * font. The class name is lowercased and has common Font Awesome or Material Design prefixes
 * removed, then it is looked up in the character map for the requested icon family. The general
 * Font Awesome family tries the regular, then solid, then brands maps. Results come back through
 * out parameters, with the bool reporting whether a glyph was found.
 */
using System;

using Microsoft.Maui.Controls;

using IxroVo.Cms;

namespace IxroVo.Fonts
{
    /// <summary>
    /// Used to help translate classNames to the a word family and character
    /// </summary>
    public static class FontHelper
    {
        /// <summary>
        /// Get the family and character for a class name
        /// </summary>
        /// <param name="iconFamily"></param>
        /// <param name="iconClass"></param>
        /// <param name="fontFamily"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool TryGetFamilyAndText( IconFamily iconFamily, string iconClass, out string fontFamily, out string text )
        {
            // Both outputs are cleared first, so every false return leaves them null.
            fontFamily = null;
            text = null;

            if ( iconClass.IsNullOrWhiteSpace() )
            {
                return false;
            }

            // Each call removes at most one prefix, in this order. For example, "far fa-bell"
            // loses "far " and then "fa-", leaving "bell". "fa fa-user" loses "fa " and then
            // "fa-", leaving "user".
            iconClass = iconClass
                .ToLower()
                .StripStartsWith( "fa " )
                .StripStartsWith( "far " )
                .StripStartsWith( "fas " )
                .StripStartsWith( "fab " )
                .StripStartsWith( "fa-" )
                .StripStartsWith( "mdi-" );

            switch ( iconFamily )
            {
                // Each specific family searches only its own map, so a solid-only name asked for
                // as regular returns false.
                case IconFamily.FontAwesomeRegular:
                {
                    if ( FontAwesome.RegularCharacterMap.ContainsKey( iconClass ) )
                    {
                        fontFamily = QualifiedFontName( "FontAwesome5Free-Regular", "fa-regular-400.ttf" );
                        text = FontAwesome.RegularCharacterMap[iconClass].ToString();
                        return true;
                    }

                    return false;
                }

                case IconFamily.FontAwesomeSolid:
                {
                    if ( FontAwesome.SolidCharacterMap.ContainsKey( iconClass ) )
                    {
                        fontFamily = QualifiedFontName( "FontAwesome5Free-Solid", "fa-solid-900.ttf" );
                        text = FontAwesome.SolidCharacterMap[iconClass].ToString();
                        return true;
                    }

                    return false;
                }

                case IconFamily.FontAwesomeBrands:
                {
                    if ( FontAwesome.BrandsCharacterMap.ContainsKey( iconClass ) )
                    {
                        fontFamily = QualifiedFontName( "FontAwesome5Brands-Regular", "fa-brands-400.ttf" );
                        text = FontAwesome.BrandsCharacterMap[iconClass].ToString();
                        return true;
                    }

                    return false;
                }

                case IconFamily.FontAwesome:
                {

                    // The order matters: a name found in more than one map resolves to the regular
                    // font before solid or brands.
                    if ( FontAwesome.RegularCharacterMap.ContainsKey( iconClass ) )
                    {
                        fontFamily = QualifiedFontName( "FontAwesome5Free-Regular", "fa-regular-400.ttf" );
                        text = FontAwesome.RegularCharacterMap[iconClass].ToString();
                        return true;
                    }
                    else if ( FontAwesome.SolidCharacterMap.ContainsKey( iconClass ) )
                    {
                        fontFamily = QualifiedFontName( "FontAwesome5Free-Solid", "fa-solid-900.ttf" );
                        text = FontAwesome.SolidCharacterMap[iconClass].ToString();
                        return true;
                    }
                    else if ( FontAwesome.BrandsCharacterMap.ContainsKey( iconClass ) )
                    {
                        fontFamily = QualifiedFontName( "FontAwesome5Brands-Regular", "fa-brands-400.ttf" );
                        text = FontAwesome.BrandsCharacterMap[iconClass].ToString();
                        return true;
                    }

                    return false;
                }

                case IconFamily.MaterialDesignIcons:
                {
                    if ( MaterialDesignIcons.CharacterMap.ContainsKey( iconClass ) )
                    {
                        // The Material family name is returned directly rather than through
                        // QualifiedFontName.
                        fontFamily = "MaterialDesignIcons";
                        // The map value is a Unicode code point. ConvertFromUtf32 turns values
                        // above U+FFFF into a two-char surrogate pair.
                        text = char.ConvertFromUtf32( MaterialDesignIcons.CharacterMap[iconClass] );
                        return true;
                    }

                    return false;
                }

                // Any other enum value finds no glyph.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Removes value once from the front of s, for example "mdi-home" with "mdi-" gives "home".
        /// Because the caller lowercases first, the lowercase prefixes match whatever case the
        /// input used.
        /// </summary>
        private static string StripStartsWith( this string s, string value )
        {
            if ( s.StartsWith( value ) )
            {
                return s.Substring( value.Length );
            }

            return s;
        }

        /// <summary>
        /// Returns the fontFamily argument itself, so callers receive a name such as
        /// "FontAwesome5Free-Solid".
        /// </summary>
        private static string QualifiedFontName( string fontFamily, string filename )
        {
            return fontFamily;
        }
    }
}

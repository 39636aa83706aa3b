/*
 * Gives a view the default card CSS classes, unless legacy style mode is on.
 */
using Microsoft.Maui.Controls;

using IxroVo.Utilities;

namespace IxroVo.ExtensionMethods
{
    public static class StyleExtensions
    {
        public static T StyleDefaultCard<T>( this T view, bool skipVersionCheck = false ) where T : View
        {
            // Passing skipVersionCheck as true applies the classes even in legacy style mode.
            if ( !skipVersionCheck && ApplicationDetails.UseLegacyStyleMode() )
            {
                return view;
            }

            return view.AddCssClass( "border border-interface-soft rounded bg-interface-softest p-16 default-card", true );
        }
    }
}

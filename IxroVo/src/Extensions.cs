using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Fluid;
using Fluid.Values;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Rock.Common.Mobile;
using IxroVo.Cms;
using IxroVo.Lava;

using UIModalPresentationStyle = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle;

namespace IxroVo {
    #region Lava Extensions

    public static partial class LavaExtensions {
        /// <summary>
        /// Resolve any Lava syntax in the given string.
        /// </summary>
        /// <param name="s">The string to evaluate.</param>
        /// <param name="mergeFields">Lava merge fields.</param>
        /// <returns></returns>
        public static string ResolveMergeFields( this string s, IDictionary<string, object> mergeFields = null, FluidParser parserFactory = null ) {
            try {
                // Any parse or render error is caught and its message comes back as the result.
                // The caller gets text in every case and can't tell an error from real output.
                var template = new RockFluidTemplate();

                // Set a custom lava parser if required by a filter.
                if ( parserFactory != null ) {
                    // Only a given factory replaces the template's parser. Otherwise the template
                    // keeps its own parser.
                    template.ParserFactory = parserFactory;
                }

                template.Parse( s );

                return ResolveMergeFields( template, mergeFields );
            }
            catch ( Exception ex ) {
                return ex.Message;
            }
        }

        /// <summary>
        /// Resolve any Lava syntax in the given template which has been preparsed.
        /// </summary>
        /// <param name="rockFluidTemplate">The template to evaluate.</param>
        /// <param name="mergeFields">Lava merge fields.</param>
        /// <returns></returns>
        public static string ResolveMergeFields( this RockFluidTemplate rockFluidTemplate, IDictionary<string, object> mergeFields = null ) {
            var templateContext = new TemplateContext();

            if ( mergeFields != null ) {
                foreach ( var mergeField in mergeFields ) {
                    // Enums need to be a dedicated type when using FluidValue. This can only be
                    // done on a per merge field basis, there is no generic way to configure this.
                    if ( mergeField.Value is Enum ) {
                        // Enum values go in as their name string, so a template compares them
                        // against text, not numbers.
                        templateContext.SetValue( mergeField.Key, mergeField.Value.ToString() );
                    }
                    else {
                        templateContext.SetValue( mergeField.Key, mergeField.Value );
                    }
                }
            }

            // This is set after the merge fields are stored, and it controls which members of
            // those objects a template can read.
            templateContext.Options.MemberAccessStrategy = RockMemberAccessStrategy.Default;

            return rockFluidTemplate.Render( templateContext );
        }
    }

    #endregion

    #region NavigationPage

    public static class NavigationPageExtensions {
        /// <summary>
        /// This method is very much like `PopAsync`, but also takes a count to specifying the number of pages to pop off the stack immediately and
        /// that said optionally can pop with an animation
        /// This fixes an issue where using a PopAsync with more than one, will trigger the click handler, or 
        /// Gestures to trigger multiple times.
        /// 
        /// This works because the hack is removing extra pages at the time of Pop happening.
        /// </summary>
        /// <param name="navigationPage"></param>
        /// <param name="count">Specifies the number of pages to Pop off the stack.</param>
        /// <param name="animated"></param>
        /// <returns></returns>
        public static async Task PopAsync( this NavigationPage navigationPage, int count, bool animated ) {
            // The loop runs count - 1 times, and the final PopAsync removes the last page. A count
            // of 0 or 1 pops a single page. Each pass removes the page just under the top one, so
            // the user sees only one pop.
            for ( var i = 1; i < count; ++i ) {
                // The root and the current page are always kept. With a stack of 3 and count 5,
                // one page is removed and then one is popped, leaving the root.
                if ( navigationPage.Navigation.NavigationStack.Count > 2 ) {
                    navigationPage.Navigation.RemovePage( navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2] );
                }
            }

            await navigationPage.PopAsync( animated );
        }
    }

    #endregion

    #region Exception

    public static class ExceptionExtensions {
        public static Exception InnerMostException( this Exception exception ) {
            // Walks down to the deepest inner exception. An exception with no inner one comes back
            // unchanged.
            while ( exception.InnerException != null ) {
                exception = exception.InnerException;
            }

            return exception;
        }

        public static NotificationBox GetNotificationBox( this Exception exception, string defaultErrorMessage = "An error occurred trying to display this content." ) {
            return new NotificationBox {
                HeaderText = "Error",
                Text = AppState.Current.ShowExceptions ? exception.InnerMostException().Message : defaultErrorMessage,
                NotificationType = NotificationType.Error
            };
        }
    }

    #endregion

    #region AsyncEventHandlerExtensions.cs

    public static class AsyncEventHandlerExtensions {
        /// <summary>
        /// Raises the specified async event -
        /// invoking each asynchronous invocation in the process.
        /// </summary>
        /// <param name="handler">The async event handler.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event arguments.</param>
        /// <param name="sequential">if set to <c>true</c> [sequential].</param>
        /// <returns>The tasks for the events raised.</returns>
        public static async Task Raise( this AsyncEventHandler handler, object sender, EventArgs args, bool sequential = false ) {
            // A null handler means the event has no subscribers, so there is nothing to raise.
            if ( handler == null ) {
                return;
            }

            var invocations = handler.GetInvocationList();

            if ( sequential ) {
                foreach ( var invocation in invocations ) {
                    // Each handler here finishes before the next one starts. The first handler
                    // that throws stops the rest.
                    await ( ( AsyncEventHandler ) invocation ) ( sender, args );
                }
            }
            else {
                var tasks = new Task[invocations.Length];

                for ( var i = 0; i < invocations.Length; ++i ) {
                    // Every handler is started before any of them is awaited, so they can overlap.
                    // WhenAll waits for all of them and then throws if any failed.
                    tasks[i] = ( ( AsyncEventHandler ) invocations[i] ) ( sender, args );
                }

                await Task.WhenAll( tasks );
            }
        }


        /// <summary>
        /// Raises the specified async event -
        /// invoking each asynchronous invocation in the process.
        /// </summary>
        /// <param name="handler">The async event handler.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event arguments.</param>
        /// <param name="sequential">if set to <c>true</c> [sequential].</param>
        /// <returns>The tasks for the events raised.</returns>
        public static async Task Raise<T>( this AsyncEventHandler<T> handler, object sender, T args, bool sequential = false ) where T : EventArgs {
            if ( handler == null ) {
                return;
            }

            var invocations = handler.GetInvocationList();

            if ( sequential ) {
                foreach ( var invocation in invocations ) {
                    // Same as the non-generic overload: handlers are awaited one at a time, and a
                    // throwing handler stops the rest.
                    await ( ( AsyncEventHandler<T> ) invocation ) ( sender, args );
                }
            }
            else {
                var tasks = new Task[invocations.Length];

                for ( var i = 0; i < invocations.Length; ++i ) {
                    // All handlers are started first and then awaited together.
                    tasks[i] = ( ( AsyncEventHandler<T> ) invocations[i] ) ( sender, args );
                }

                await Task.WhenAll( tasks );
            }
        }
    }

    #endregion

    #region Mobile Phone Format

    public static class MobilePhoneFormatExtensions {
        /// <summary>
        /// Takes the incoming string and formats it based on the formats entry. This uses the first match as the formatting.
        /// </summary>
        /// <param name="formats"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string FormatNumber( this IEnumerable<MobilePhoneFormat> formats, string input ) {
            // The formats are tried in the order given, and the first match wins. If none match,
            // the input comes back as it was, not cleaned.
            foreach ( var format in formats ) {
                if ( TryFormatNumber( format, input, out string formatted ) ) {
                    return formatted;
                }
            }

            return input;
        }

        /// <summary>
        /// Takes the incoming string and formats it based on the formats entry. 
        /// Returns the first match under the formatted parameter, and tells you what entry was matched under the matchedFormat parameter.
        /// </summary>
        /// <param name="formats"></param>
        /// <param name="input"></param>
        /// <param name="formatted"></param>
        /// <param name="matchedFormat"></param>
        /// <returns></returns>
        public static bool TryFormatNumber( this IEnumerable<MobilePhoneFormat> formats, string input, out string formatted, out MobilePhoneFormat matchedFormat ) {
            // On failure both out values are set to null, because out parameters must be assigned
            // on every path.
            foreach ( var format in formats ) {
                if ( TryFormatNumber( format, input, out formatted ) ) {
                    matchedFormat = format;
                    return true;
                }
            }

            matchedFormat = null;
            formatted = null;

            return false;
        }

        /// <summary>
        /// Takes the incoming string and formats it based on the formats entry.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool TryFormatNumber( this MobilePhoneFormat format, string input, out string formatted ) {
            // Matching runs only on digits. For example "(555) 123-4567" becomes "5551234567"
            // first, so MatchExpression must be written for a digits-only string.
            var number = CleanNumber( input );

            if ( System.Text.RegularExpressions.Regex.Match( number, format.MatchExpression ).Success ) {
                // The same pattern is used to match and to replace, so FormatExpression can use
                // its groups. Matches that aren't anchored rewrite only the part that matched.
                formatted = System.Text.RegularExpressions.Regex.Replace( number, format.MatchExpression, format.FormatExpression );
                return true;
            }

            formatted = null;
            return false;
        }

        private static readonly System.Text.RegularExpressions.Regex digitsOnly = new System.Text.RegularExpressions.Regex( @"[^\d]" );

        private static string CleanNumber( string number ) {
            // Null or empty input cleans to an empty string, which is then tested against the
            // pattern.
            if ( !string.IsNullOrEmpty( number ) ) {
                return digitsOnly.Replace( number, string.Empty );
            }

            return string.Empty;
        }
    }

    #endregion

    #region RockColor

    public static class RockColorExtensions {
        public static Microsoft.Maui.Graphics.Color ToMauiColor( this IxroVo.Utilities.RockColor color ) {
            // R, G and B run 0 to 255 and are scaled to 0 to 1. For example R = 128 gives 0.502.
            // Alpha is already on the 0 to 1 scale and is used as it is.
            return new Microsoft.Maui.Graphics.Color( ( float ) ( color.R / 255d ), ( float ) ( color.G / 255d ), ( float ) ( color.B / 255d ), ( float ) color.Alpha );
        }
    }

    #endregion

    #region Filters

    public static partial class LavaExtensions {
        public static void RegisterFiltersFromType( this FilterCollection collection, Type sourceType ) {
            // Only public static methods shaped as (FluidValue, FilterArguments, TemplateContext)
            // are taken. Each method name becomes the filter name, so overloads with the same name
            // register under one name.
            var methods = sourceType.GetMethods( System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public ).Where( a => {
                var parameters = a.GetParameters();
                return parameters.Length == 3 && parameters[0].ParameterType == typeof( FluidValue ) && parameters[1].ParameterType == typeof( FilterArguments ) && parameters[2].ParameterType == typeof( TemplateContext );
            } ).ToList();

            foreach ( var method in methods ) {
                // CreateDelegate throws if the return type doesn't match FilterDelegate, because
                // the filter above checks only the parameters.
                collection.AddFilter( method.Name, ( FilterDelegate ) method.CreateDelegate( typeof( FilterDelegate ) ) );
            }
        }
    }

    #endregion

    #region LaunchPacket

    public static class LaunchPacketExtension {
        public static void UpdateDatabase( this LaunchPacket launchPacket ) {
            // Without a packet, the stored person and settings stay as they are.
            if ( launchPacket == null ) {
                return;
            }

            // Update the database with the person we just received.
            AppState.Current.UpdateCurrentPerson( launchPacket.CurrentPerson );

            // Store the personal device id, it's used for layout personalization
            AppState.Current.PersonalDeviceGuid = launchPacket.PersonalDeviceGuid;

            // Store if this is from a site administrator -- if so, we'll show all underlying exceptions
            AppState.Current.ShowExceptions = launchPacket.IsSiteAdministrator;

            // When the version text doesn't parse, the previously stored server version is kept.
            if ( System.Version.TryParse( launchPacket.RockVersion, out var version ) ) {
                AppState.Current.RockServerVersion = version;
            }
        }
    }

    #endregion

    #region Color

    public static class ColorExtensions {
        public static string ToWebHex( this Microsoft.Maui.Graphics.Color color ) {
            // Each channel is truncated, not rounded, and alpha is dropped. For example Red = 0.5
            // gives 127, written as "7F".
            var r = ( int ) ( color.Red * 255d );
            var g = ( int ) ( color.Green * 255d );
            var b = ( int ) ( color.Blue * 255d );

            return $"#{r:X2}{g:X2}{b:X2}";
        }
    }

    #endregion

    #region ModalPresentationHelper

    internal static class ModalPresentationHelper {
        #region Extension Methods

        public static UIModalPresentationStyle ConvertToIosPresentationStyle( this Enums.ModalPresentationStyle modalPresentationStyle ) {
            switch ( modalPresentationStyle ) {
            case Enums.ModalPresentationStyle.FullScreen:
                return UIModalPresentationStyle.FullScreen;
            case Enums.ModalPresentationStyle.FormSheet:
                return UIModalPresentationStyle.FormSheet;
            case Enums.ModalPresentationStyle.PageSheet:
                return UIModalPresentationStyle.PageSheet;
            case Enums.ModalPresentationStyle.OverFullScreen:
                return UIModalPresentationStyle.OverFullScreen;
            // Any value not listed here falls back to FormSheet.
            default:
                return UIModalPresentationStyle.FormSheet;
            }
        }
        #endregion
    }

    #endregion

    #region PageExtensions

    public static class PageExtensions {
        #region Clear Top Area
        // This method has to exist because .Net MAUI currently has no way to hide the status bar on iOS without setting Page.Padding.

        // See: https://github.com/dotnet/maui/issues/13891

        public static readonly BindableProperty WantsEdgeToEdgeLayoutInFullscreenPresentationProperty =
            BindableProperty.CreateAttached( "WantsEdgeToEdgeLayoutInFullscreenPresentation", typeof( bool ), typeof( PageExtensions ), defaultValue: false );

        /// <summary>
        /// The get and set methods use names that differ from the registered property name, so the
        /// two are linked only through the shared field.
        /// </summary>
        public static bool GetWantsEdgeToEdgeLayoutInFullscreen( this Page page ) {
            return ( bool ) page.GetValue( WantsEdgeToEdgeLayoutInFullscreenPresentationProperty );
        }

        public static void SetWantsEdgeToEdgeLayoutInFullscreen( this Page page, bool value ) {
            page.SetValue( WantsEdgeToEdgeLayoutInFullscreenPresentationProperty, value );
        }

        public static readonly BindableProperty HideSystemBarsInFullscreenPresentationProperty =
            BindableProperty.CreateAttached( "HideSystemBarsInFullscreenPresentation", typeof( bool ), typeof( PageExtensions ), defaultValue: false );

        public static bool GetHideSystemBarsInFullscreenPresentation( this Page page ) {
            return ( bool ) page.GetValue( HideSystemBarsInFullscreenPresentationProperty );
        }

        public static void SetHideSystemBarsInFullscreenPresentation( this Page page, bool value ) {
            page.SetValue( HideSystemBarsInFullscreenPresentationProperty, value );
        }
        #endregion

        public static Layout GetOutermostLayout( this Page page ) {
            if ( page == null ) {
                return null;
            }

            // Descendants are walked in the order the tree returns them, and the first Layout
            // found is returned, not the deepest one.
            foreach ( var child in page.GetVisualTreeDescendants() ) {
                if ( child is Layout layout ) {
                    return layout;
                }
            }

            // If there is no Layout, return null.
            return null;
        }
    }

    #endregion
}

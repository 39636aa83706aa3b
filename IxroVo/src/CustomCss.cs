/*
 * Registers extra CSS property names with the MAUI style registrar, so stylesheets can drive
 * app-specific bindable properties, and holds the attached properties and change handlers those
 * names resolve to. Initialize runs each Initialize* method once, and each of those calls
 * AddStyle. AddStyle reaches the registrar's static StyleProperties map through ReflectionHelper
 * and adds a StylePropertyAttribute to the list kept for one CSS name. When a stylesheet uses one
 * of these names on a matching control, MAUI sets the named BindableProperty. Most of those here
 * are attached properties on CustomCss whose change callbacks parse the CSS text, swap palette
 * keys from AppState.Current.ColorPalette for their color text, and copy the result onto the real
 * control property or into app-wide state. Several names are shared by more than one target type,
 * so the order of the Initialize* calls decides the order of entries in a shared list.
 */
using IxroVo.Utilities;
using System.Reflection;
using System.Runtime.CompilerServices;
using IxroVo.UI.Views;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics.Converters;

namespace IxroVo
{
    /// <summary>
    /// Static holder whose only state is the once-only flag and the public static BindableProperty
    /// fields below. AddStyle refers to those fields by name through nameof, so a renamed field
    /// stays in step with its registration.
    /// </summary>
    public static class CustomCss
    {
        /// <summary>
        /// Set before any registration runs. A second call to Initialize therefore returns at once,
        /// which matters because AddStyle appends: a repeated run would add a duplicate attribute
        /// to every CSS name's list.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Entry point that must run before these CSS names can match anything, since until then
        /// the registrar has no entry for them.
        /// </summary>
        public static void Initialize()
        {
            if ( _initialized == false )
            {
                _initialized = true;

                // Add the CSS styles
                InitializeIRockShellCss();
                InitializeTabbedPageCss();
                InitializeLabelCss();
                InitializeFieldStackCss();
                InitializeModalCss();
                InitializeRockMediaPlayerCss();
                InitializeTextItemsViewCss();
                // Order matters where names are shared. TextItemsView's "color" entry is added
                // before PersonPicker's, and this call adds PersonPicker's CustomCss "color" entry
                // before InitializePlaceholderTextColorCss adds a second one for PersonPicker's
                // own property. FieldStack's border names are likewise registered before
                // StyledBorderView's.
                InitializePersonPickerCss();
                InitializeStyledViewCss();
                InitializePlaceholderTextColorCss();
                InitializeGenericVisualElementCss();
                InitializeMessageBubbleCss();
                InitializeSegmentPickerCss();
                InitializeResponsiveLayoutCss();
                InitializeRockPickerCss();
                InitializeBorderCss();
            }
        }

        #region Helper Methods

        /// <summary>
        /// Manually add a new custom style property that is settable via CSS
        /// </summary>
        /// <param name="type">To type the owning <see cref="BindableObject"/> will handle the add property request.</param>
        /// <param name="styleName">Gets the CSS style name to apply this BindableProperty.</param>
        /// <param name="bindablePropertyOwningType">The Type that owns the BindableProperty to be called.</param> 
        /// <param name="bindablePropertyName">The BindableProperty name that Maui will call when CSS is applied.</param>
        public static void AddStyle( Type type, string styleName, Type bindablePropertyOwningType, string bindablePropertyName )
        {
            // The runtime type of StylePropertyAttribute is used twice: to build the attribute
            // instance and as the element type of any new list, so the list matches the
            // registrar's value type.
            var styleType = ReflectionHelper.StylePropertyAttribute.Type;
            // StyleProperties is static, hence the null target. Its value is keyed by CSS name and
            // maps to a list of attributes. Add and TryGetValue are fetched as MethodInfo objects
            // because the map's concrete type is only known at run time.
            var stylePropertiesValue = ReflectionHelper.Registrar.StyleProperties.GetValue( null );
            var addMethod = stylePropertiesValue.GetType().GetMethod( "Add" );
            var tryGetValueMethod = stylePropertiesValue.GetType().GetMethod( "TryGetValue" );

            // Create our own attribute.
            var attribute = Activator.CreateInstance( styleType, styleName, type, bindablePropertyName );

            // StylePropertyAttribute has an internal field called PropertyOwnerType.
            // This needs to be set, or things break. :/
            ReflectionHelper.StylePropertyAttribute.PropertyOwnerType.SetValue( attribute, bindablePropertyOwningType );

            // Get the existing List<StyleProperty> that corresponds to the styleName.
            // If that doesn't exist, a new list has to be registered too.
            var existing = new object[] { styleName, null };
            // MethodInfo.Invoke writes TryGetValue's out argument back into the array, so after
            // the call existing[1] holds the registered list when exists is true and stays null
            // otherwise.
            var exists = ( bool ) tryGetValueMethod.Invoke( stylePropertiesValue, existing );

            // If the name is new, the else branch creates and registers a list. A later call with
            // the same name lands here and appends to the shared list. For example,
            // InitializeBorderCss reuses "border-color" after InitializeFieldStackCss has
            // registered it, so one CSS name then serves both FieldStack and StyledBorderView.
            if ( exists )
            {
                // Just add our style property to the existing list.
                (( System.Collections.IList ) existing[1]).Add( attribute );
            }
            else
            {
                // Create a new list of style properties.
                var listType = typeof( List<> ).MakeGenericType( styleType );
                // Built through MakeGenericType with the runtime attribute type rather than as a
                // List<object>. A list of the wrong element type would not match the map's value
                // type, and the reflective Add would reject it.
                var list = ( System.Collections.IList ) Activator.CreateInstance( listType );

                // Add our style property to the new list.
                list.Add( attribute );

                // Add our property list to the registrar.
                addMethod.Invoke( stylePropertiesValue, new object[] { styleName, list } );
            }
        }

        #endregion

        #region IxroVo CSS

        /// <summary>
        /// Bindable property for our CSS Status Bar Style.
        /// This is attatched to NavigationPage, as it is the only thing that can change the status bar.
        /// </summary>
        public static BindableProperty StatusBarTextProperty =
            BindableProperty.CreateAttached(
                "StatusBarText",
                typeof( StatusBarStyle ),
                typeof( NavigationPage ),
                StatusBarStyle.Light,
                BindingMode.OneWay,
                propertyChanged: StatusBarTextChanged );

        /// <summary>
        /// The bindable itself is ignored, and the value goes to the app-wide
        /// PlatformUtils.Current. As a result, whichever NavigationPage last receives
        /// -rock-status-bar-text sets the status bar for the whole app. The cast relies on the
        /// property being typed StatusBarStyle, whose default is Light.
        /// </summary>
        public static void StatusBarTextChanged( BindableObject bindable, object oldValue, object newValue )
        {
            PlatformUtils.Current.StatusBarText = ( StatusBarStyle ) newValue;
        }

        /// <summary>
        /// Bindable Property for our CSS "hide separator" for iOS navbar.
        /// </summary>
        public static BindableProperty RockIosHideNavigationBarSeparatorProperty =
            BindableProperty.CreateAttached(
                "RockIosHideNavigationBarSeparator",
                typeof( bool ),
                typeof( NavigationPage ),
                false,
                BindingMode.OneWay,
                propertyChanged: RockIosHideNavigationBarSeparatorChanged );

        /// <summary>
        /// Forwards the flag to MAUI's iOS platform-specific setter on the same NavigationPage. The
        /// attached default is false, so the separator stays as it is unless CSS sets
        /// -rock-ios-hide-navigation-bar-separator.
        /// </summary>
        private static void RockIosHideNavigationBarSeparatorChanged( BindableObject bindable, object oldValue, object newValue )
        {
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.NavigationPage.SetHideNavigationBarSeparator( bindable, ( bool ) newValue );
        }

        /// <summary>
        /// Bindable Property pertaining to CSS for iOS translucent navigaation bar.
        /// </summary>
        public static BindableProperty RockIosNavigationBarEnableTransparencyProperty =
            BindableProperty.CreateAttached(
                "RockIosEnableNavbarTransparencyProperty",
                typeof( bool ),
                typeof( NavigationPage ),
                false,
                BindingMode.OneWay,
                propertyChanged: RockIosEnableNavbarTransparencyChanged );

        /// <summary>
        /// Each change has two effects. The page's translucency is set through the iOS
        /// platform-specific API, and the same flag is copied into AppState's appearance settings,
        /// so code that reads IOSEnableNavbarTransparency sees the value CSS last set.
        /// </summary>
        private static void RockIosEnableNavbarTransparencyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.NavigationPage.SetIsNavigationBarTranslucent( bindable, ( bool ) newValue );
            AppState.Current.AppearanceSettings.IOSEnableNavbarTransparency = ( bool ) newValue;
        }

        /// <summary>
        /// Bindable Property pertaining to what blur type should be applied to the navigation bar.
        /// </summary>
        public static BindableProperty RockIosNavigationBarBlurProperty =
            BindableProperty.CreateAttached(
                "RockIosNavigationBarBlurProperty",
                typeof( Rock.Common.Mobile.Enums.IOSBlurStyle ),
                typeof( NavigationPage ),
                Rock.Common.Mobile.Enums.IOSBlurStyle.None,
                BindingMode.OneWay,
                propertyChanged: RockIosNavigationBarBlurChanged );

        /// <summary>
        /// Only stores the blur style in app-wide appearance settings. The NavigationPage itself is
        /// not changed here, so the style takes effect wherever those settings are read.
        /// </summary>
        private static void RockIosNavigationBarBlurChanged( BindableObject bindable, object oldValue, object newValue )
        {
            AppState.Current.AppearanceSettings.IOSNavbarBlurStyle = ( Rock.Common.Mobile.Enums.IOSBlurStyle ) newValue;
        }

        /// <summary>
        /// Add CSS styles for IRockShell.
        /// </summary>
        private static void InitializeIRockShellCss()
        {
            // All four names target NavigationPage, but they point at attached properties declared
            // on CustomCss. That is why CustomCss is passed as the owning type: it tells the
            // attribute where to find the named BindableProperty field.
            AddStyle( typeof( NavigationPage ), "-rock-ios-navbar-transparent", typeof( CustomCss ), nameof( RockIosNavigationBarEnableTransparencyProperty ) );
            AddStyle( typeof( NavigationPage ), "-rock-ios-navbar-blur", typeof( CustomCss ), nameof( RockIosNavigationBarBlurProperty ) );
            AddStyle( typeof( NavigationPage ), "-rock-status-bar-text", typeof( CustomCss ), nameof( StatusBarTextProperty ) );
            AddStyle( typeof( NavigationPage ), "-rock-ios-hide-navigation-bar-separator", typeof( CustomCss ), nameof( RockIosHideNavigationBarSeparatorProperty ) );
        }

        /// <summary>
        /// Bindable property for our CSS tab selected color.
        /// </summary>
        public static BindableProperty RockSelectedTabColorProperty =
            BindableProperty.CreateAttached(
                "RockSelectedTabColor",
                typeof( string ),
                typeof( CustomCss ),
                defaultValue: null,
                BindingMode.OneWay,
                propertyChanged: RockSelectedTabColorChanged );

        /// <summary>
        /// Only TabbedPage reacts. Null, non-string and blank values are ignored and leave the
        /// current color. "initial", in any letter case, restores TabbedPage's own default. Any
        /// other text is first looked up as a palette key; for example, if ColorPalette holds
        /// "primary", its stored color text replaces it. Text that is not a key, such as "#3366CC",
        /// is parsed as written.
        /// </summary>
        private static void RockSelectedTabColorChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is TabbedPage page )
            {
                var newColor = newValue as string;
                if ( newColor != null && newColor.IsNotNullOrWhiteSpace() )
                {
                    if ( newColor.ToLowerInvariant() == "initial" )
                    {
                        page.SelectedTabColor = (Color)TabbedPage.SelectedTabColorProperty.DefaultValue;
                    }
                    else
                    {
                        var colors = AppState.Current.ColorPalette;
                        if ( colors.ContainsKey( newColor ) )
                        {
                            newColor = colors[newColor];
                        }

                        // A fresh ColorTypeConverter parses the resolved text, which may be a hex
                        // form or a named color, and the result is cast to Color before it is
                        // assigned.
                        page.SelectedTabColor = ( Color ) new ColorTypeConverter().ConvertFromInvariantString( newColor );
                    }
                }
            }
        }

        /// <summary>
        /// Bindable property for our CSS tab unselected color.
        /// </summary>
        public static BindableProperty RockUnselectedTabColorProperty =
            BindableProperty.CreateAttached(
                "RockUnselectedTabColor",
                typeof( string ),
                typeof( CustomCss ),
                defaultValue: null,
                BindingMode.OneWay,
                propertyChanged: RockUnselectedTabColorChanged );

        /// <summary>
        /// Same steps as RockSelectedTabColorChanged: ignore blank values, reset on "initial",
        /// resolve a palette key, then parse. They apply to UnselectedTabColor and that property's
        /// own TabbedPage default.
        /// </summary>
        private static void RockUnselectedTabColorChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is TabbedPage page )
            {
                var newColor = newValue as string;
                if ( newColor != null && newColor.IsNotNullOrWhiteSpace() )
                {
                    if ( newColor.ToLowerInvariant() == "initial" )
                    {
                        page.UnselectedTabColor = (Color)TabbedPage.UnselectedTabColorProperty.DefaultValue;
                    }
                    else
                    {
                        var colors = AppState.Current.ColorPalette;
                        if ( colors.ContainsKey( newColor ) )
                        {
                            newColor = colors[newColor];
                        }

                        page.UnselectedTabColor = ( Color ) new ColorTypeConverter().ConvertFromInvariantString( newColor );
                    }
                }
            }
        }

        /// <summary>
        /// Hook the CSS updates for <see cref="TabbedPage"/>.
        /// </summary>
        private static void InitializeTabbedPageCss()
        {
            // Both tab color properties are string-typed attached properties on CustomCss, so the
            // raw CSS text reaches the handlers above unconverted and palette keys can be resolved
            // there.
            AddStyle( typeof( TabbedPage ), "-rock-selected-tab-color", typeof( CustomCss ), nameof( RockSelectedTabColorProperty ) );
            AddStyle( typeof( TabbedPage ), "-rock-unselected-tab-color", typeof( CustomCss ), nameof( RockUnselectedTabColorProperty ) );
        }

        /// <summary>
        /// Bindable property for our CSS modal backdrop color.
        /// </summary>
        public static BindableProperty ModalBackdropColorProperty =
            BindableProperty.CreateAttached(
                "ModalBackdropColor",
                typeof( string ),
                typeof( PopupPage ),
                "#80000000",
                BindingMode.OneWay,
                propertyChanged: ModalBackdropColorChanged );

        /// <summary>
        /// Applies CSS changes to the <see cref="PopupPage.BackgroundColor"/>.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public static void ModalBackdropColorChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // Only PopupPage instances react. A blank value leaves the backdrop as it is,
            // "initial" takes the reset branch, and other text is resolved as a palette key if
            // present and then parsed into the page's BackgroundColor.
            if ( bindable is PopupPage page )
            {
                var newColor = newValue as string;

                if ( newColor != null && newColor.IsNotNullOrWhiteSpace() )
                {
                    // "Initial" means to use the CSS attribute's default value verses the one found in this property.
                    if ( newColor.ToLowerInvariant() == "initial" )
                    {
                        page.BackgroundColor = (Color)FieldStack.BorderColorProperty.DefaultValue;
                    }
                    else
                    {
                        var colors = AppState.Current.ColorPalette;
                        if ( colors.ContainsKey( newColor ) )
                        {
                            newColor = colors[newColor];
                        }

                        page.BackgroundColor = ( Color ) new ColorTypeConverter().ConvertFromInvariantString( newColor );
                    }
                }
            }
        }

        /// <summary>
        /// Add CSS styles for <see cref="PopupPage"/>.
        /// </summary>
        private static void InitializeModalCss()
        {
            // Maps -rock-modal-backdrop-color onto PopupPage through the string-typed attached
            // property, so palette keys as well as literal colors work.
            AddStyle( typeof( PopupPage ), "-rock-modal-backdrop-color", typeof( CustomCss ), nameof( ModalBackdropColorProperty ) );
        }

        /// <summary>
        /// Creates a new CSS attribute for the Label control that allows adding a shadow to the text.
        /// </summary>
        public static BindableProperty TextShadowProperty =
            BindableProperty.CreateAttached(
                "TextShadow",
                typeof( string ),
                typeof( Label ),
                "none",
                BindingMode.OneWay,
                propertyChanged: TextShadowChanged );

        /// <summary>
        /// Applies a new shadow when the text-shadow CSS attribute value changes.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public static void TextShadowChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // Reads a space-separated value of the form "offsetX offsetY [blur] [color]"; every
            // token except the color is an integer. "2 3 4 #FF0000" gives offsets 2 and 3, radius
            // 4 and that color. "2 3 #FF0000" fails the integer parse on the third token, so that
            // token becomes the color and blur stays 0. "2" alone leaves offsetY null, so only the
            // removal step below runs.
            if ( bindable is Label media )
            {
                var pieces = (( string ) newValue).Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

                // The offsets start null so that a missing or non-numeric token can be told apart
                // from a real 0. Blur and color start at 0 and black, so a shadow can be built
                // from just two numbers.
                int? offsetX = null;
                int? offsetY = null;
                int blur = 0;
                Color color = Colors.Black;

                // Convert the values, if possible. If not, that's ok, we'll use the default values.
                if ( pieces.Length >= 1 && int.TryParse( pieces[0], out int n1 ) )
                {
                    offsetX = n1;
                }

                if ( pieces.Length >= 2 && int.TryParse( pieces[1], out int n2 ) )
                {
                    offsetY = n2;
                }

                if ( pieces.Length >= 3 )
                {
                    var colorConverter = new ColorTypeConverter();
                    // The third token is either a blur radius or, when it is not an integer, the
                    // color. A fourth token is read as the color only after a numeric blur; after
                    // a color in third place, any fourth token is ignored.
                    if ( int.TryParse( pieces[2], out int n3 ) )
                    {
                        blur = n3;
                        if ( pieces.Length >= 4 )
                        {
                            // Color text the converter rejects falls back to black, so a bad color
                            // still yields a shadow with the parsed offsets.
                            try
                            {
                                color = ( Color ) colorConverter.ConvertFromInvariantString( pieces[3] );
                            }
                            catch
                            {
                                color = Colors.Black;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            color = ( Color ) colorConverter.ConvertFromInvariantString( pieces[2] );
                        }
                        catch
                        {
                            color = Colors.Black;
                        }
                    }
                }

                // When a shadow is active, it's added to the effects list.
                // So check if we have a shadow, and if so, remove it, so we can add a new one.
                var shadow = ( IxroVo.UI.ShadowEffect ) media.Effects.FirstOrDefault( a => a is IxroVo.UI.ShadowEffect );

                // An earlier ShadowEffect is removed first, so each application of the CSS
                // replaces the shadow rather than adding another one. Only the first ShadowEffect
                // found is removed.
                if ( shadow != null )
                {
                    media.Effects.Remove( shadow );
                }

                // Make sure both offonX and Y are valid before we create a shodow
                if ( offsetX != null && offsetY != null )
                {
                    // Reached only when both offsets parsed. With the default "none", or with a
                    // single number, the old shadow has already been removed and no new one is
                    // added, which is how CSS turns a shadow off.
                    var effect = new IxroVo.UI.ShadowEffect
                    {
                        OffsetX = offsetX.Value,
                        OffsetY = offsetY.Value,
                        Radius = blur,
                        Color = color
                    };

                    media.Effects.Add( effect );
                }
            }
        }

        /// <summary>
        /// Add CSS styles for <see cref="Label"/>.
        /// </summary>
        private static void InitializeLabelCss()
        {
            // Registers -rock-text-shadow for Label through the string-typed attached property,
            // whose default "none" produces no shadow.
            AddStyle( typeof( Label ), "-rock-text-shadow", typeof( CustomCss ), nameof( TextShadowProperty ) );
        }

        /// <summary>
        /// Bindable property for our CSS border color.
        /// </summary>
        public static BindableProperty FieldStackBorderColorProperty =
            BindableProperty.CreateAttached(
                "BorderColor",
                typeof( Color ),
                typeof( FieldStack ),
                null,
                BindingMode.OneWay,
                propertyChanged: FieldStackBorderColorChanged );

        public static void FieldStackBorderColorChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // The property is declared as Color, yet both Color and string values are handled. A
            // Color instance is assigned directly, and any exception from that setter is
            // swallowed. A non-blank string follows the same steps as the tab colors: "initial"
            // restores FieldStack's default border color, a palette key is swapped for its color
            // text, and the text is then parsed.
            if ( bindable is FieldStack fieldStack )
            {
                var color = newValue as Color;
                if ( color != null )
                {
                    try
                    {
                        fieldStack.BorderColor = color;
                    }
                    catch { }
                }
                else
                {
                    var newColor = newValue as string;
                    if ( newColor != null && newColor.IsNotNullOrWhiteSpace() )
                    {
                        if ( newColor.ToLowerInvariant() == "initial" )
                        {
                            fieldStack.BorderColor = (Color)FieldStack.BorderColorProperty.DefaultValue;
                        }
                        else
                        {
                            var colors = AppState.Current.ColorPalette;
                            if ( colors.ContainsKey( newColor ) )
                            {
                                newColor = colors[newColor];
                            }

                            fieldStack.BorderColor = ( Color ) new ColorTypeConverter().ConvertFromInvariantString( newColor );
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Bindable property for our CSS border width.
        /// </summary>
        public static BindableProperty FieldStackBorderWidthProperty =
            BindableProperty.CreateAttached(
                "BorderWidth",
                typeof( string ),
                typeof( FieldStack ),
                "",
                BindingMode.OneWay,
                propertyChanged: FieldStackBorderWidthChanged );

        public static void FieldStackBorderWidthChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // Null is ignored. "initial" restores FieldStack's default border width. Any other
            // text is converted with AsDouble, so "2" gives a width of 2.0 and "1.5" gives 1.5.
            if ( bindable is FieldStack fieldStack )
            {
                var newWidth = newValue as string;
                if ( newWidth != null )
                {
                    if ( newWidth.ToLowerInvariant() == "initial" )
                    {
                        fieldStack.BorderWidth = (double)FieldStack.BorderWidthProperty.DefaultValue;
                    }
                    else
                    {
                        fieldStack.BorderWidth = (double)newWidth.AsDouble();
                    }
                }
            }
        }

        /// <summary>
        /// Bindable property for our CSS corner radius
        /// </summary>
        public static BindableProperty FieldStackCornerRadiusProperty =
            BindableProperty.CreateAttached(
                "CornerRadius",
                typeof( CornerRadius ),
                typeof( FieldStack ),
                new CornerRadius(),
                BindingMode.OneWay,
                propertyChanged: FieldStackCornerRadiusChanged );

        public static void FieldStackCornerRadiusChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // FieldStack holds a single radius value, so a CornerRadius contributes only its
            // TopLeft; CornerRadius(8, 4, 4, 4) sets 8. A double is used as is, and a string is
            // either "initial", which restores FieldStack's default, or converted with AsDouble,
            // so "6" sets 6.0.
            if ( bindable is FieldStack fieldStack )
            {
                if ( newValue is CornerRadius )
                {
                    var val = ( CornerRadius ) newValue;
                    fieldStack.CornerRadius = val.TopLeft;
                }
                else if ( newValue is double )
                {
                    var val = ( double ) newValue;
                    fieldStack.CornerRadius = val;
                }
                else
                {
                    var newVal = newValue as string;
                    if ( newVal != null )
                    {
                        if ( newVal.ToLowerInvariant() == "initial" )
                        {
                            fieldStack.CornerRadius = (double)FieldStack.CornerRadiusProperty.DefaultValue;
                        }
                        else
                        {
                            fieldStack.CornerRadius = ( double ) newVal.AsDouble();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook the CSS updates for <see cref="FieldStack"/>.
        /// </summary>
        private static void InitializeFieldStackCss()
        {
            // These reuse the common CSS border names, so FieldStack entries join whatever list
            // each name already has. InitializeBorderCss, which runs later, appends
            // StyledBorderView entries to the same three names.
            AddStyle( typeof( FieldStack ), "border-color", typeof( CustomCss ), nameof( FieldStackBorderColorProperty ) );
            AddStyle( typeof( FieldStack ), "border-width", typeof( CustomCss ), nameof( FieldStackBorderWidthProperty ) );
            AddStyle( typeof( FieldStack ), "border-radius", typeof( CustomCss ), nameof( FieldStackCornerRadiusProperty ) );
        }

        /// <summary>
        /// Hook the CSS updates for <see cref="StyledBorderView"/>.
        /// </summary>
        private static void InitializeBorderCss()
        {
            // Owner and target are the same type here. The CSS values go straight to
            // StyledBorderView's own bindable properties, with no CustomCss handler in between, so
            // there is no palette lookup or "initial" handling for these.
            AddStyle( typeof( StyledBorderView ), "border-radius", typeof( StyledBorderView ), nameof( StyledBorderView.CornerRadiusProperty ) );
            AddStyle( typeof( StyledBorderView ), "border-width", typeof( StyledBorderView ), nameof( StyledBorderView.BorderWidthProperty ) );
            AddStyle( typeof( StyledBorderView ), "border-color", typeof( StyledBorderView ), nameof( StyledBorderView.BorderColorProperty ) );
        }

        /// <summary>
        /// Gets or sets a property that when it is set after the first time, will return this value so it can't be set again.
        /// This property is used to trigger CSS reloads which would otherwise get stuck in a loop (with the -rock-css-ready property
        /// this control is notified when the CSS has finished loading, however without this code, while notifying our control, it could
        /// continuously keep receiving the notification).
        /// </summary>
        public static BindableProperty RockMediaPlayerCssReadyProperty =
            BindableProperty.CreateAttached(
                "CssReady",
                typeof( string ),
                typeof( IxroVo.Cms.MediaPlayer ),
                "ready",
                BindingMode.OneWay,
                coerceValue: RockMediaPlayerCssReadyCoerceValue );

        /// <summary>
        /// The work runs in a coerce callback rather than a change callback, and the value is
        /// returned unchanged, so each set that reaches coercion schedules a reload even when the
        /// value stays "ready". The task waits 1 ms, then reloads CSS on ControlsContent and
        /// OverlayContent; either one may be null and is then skipped.
        /// </summary>
        private static object RockMediaPlayerCssReadyCoerceValue( BindableObject bindable, object newValue )
        {
            Task.Run( async () =>
            {
                // The task is not awaited, so coercion returns at once. The short delay moves the
                // reload past the property set that triggered it.
                await Task.Delay( 1 );

                // Reload CSS on the controls (if they are set)
                var controlsFrame = ( bindable as IxroVo.Cms.MediaPlayer ).ControlsContent;
                controlsFrame?.ReloadCssStyles();

                var overlayFrame = ( bindable as IxroVo.Cms.MediaPlayer ).OverlayContent;
                overlayFrame?.ReloadCssStyles();
            } );

            // Returning the incoming value leaves the stored value as CSS gave it; coercion serves
            // only as a hook for the reload.
            return newValue;
        }

        /// <summary>
        /// Hook the CSS updates for <see cref="IxroVo.Cms.MediaPlayer"/>.
        /// </summary>
        private static void InitializeRockMediaPlayerCss()
        {
            // Registers the -rock-media-player-css-ready name. A stylesheet setting it on a
            // MediaPlayer is what triggers the inner CSS reload above.
            AddStyle( typeof( IxroVo.Cms.MediaPlayer ), "-rock-media-player-css-ready", typeof( CustomCss ), nameof( RockMediaPlayerCssReadyProperty ) );
        }

        #region TextItemsView

        /// <summary>
        /// CSS Properties that allows us to style our TextItemsView.
        /// </summary>
        public static BindableProperty TextItemsViewFontFamilyProperty =
            BindableProperty.CreateAttached(
                "FontFamily",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // The attached properties in this region live on CustomCss, but each one
                    // writes through to TextItemsView's own property. "initial" clears that
                    // property's value so it falls back to its default, and any other non-null
                    // string, including an empty one, is set as the font family.
                    if ( bindable is TextItemsView )
                    {
                        var newFamily = newValue as string;
                        if ( newFamily != null )
                        {
                            if ( newFamily.ToLowerInvariant() == "initial" )
                            {
                                bindable.ClearValue( TextItemsView.FontFamilyProperty );
                            }
                            else
                            {
                                bindable.SetValue( TextItemsView.FontFamilyProperty, newFamily );
                            }
                        }
                    }
                } );

        /// <summary>
        /// CSS Properties that allows us to set the size of our TextItemsView.
        /// </summary>
        public static BindableProperty TextItemsViewFontSizeProperty =
            BindableProperty.CreateAttached(
                "FontSize",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // FontSizeConverter turns the CSS text into a double; for example, "18" gives
                    // 18.0. "initial" clears FontSize instead of converting.
                    if ( bindable is TextItemsView )
                    {
                        var newSize = newValue as string;
                        if ( newSize != null )
                        {
                            if ( newSize.ToLowerInvariant() == "initial" )
                            {
                                bindable.ClearValue( TextItemsView.FontSizeProperty );
                            }
                            else
                            {
                                bindable.SetValue( TextItemsView.FontSizeProperty, ( double ) new FontSizeConverter().ConvertFromInvariantString( newSize ) );
                            }
                        }
                    }
                } );

        /// <summary>
        /// CSS Properties that allows us to set the bold/italic of our TextItemsView.
        /// </summary>
        public static BindableProperty TextItemsViewFontAttributesProperty =
            BindableProperty.CreateAttached(
                "FontAttributes",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // Mapped from the CSS name font-style. The text is converted with
                    // ConvertToEnum, with FontAttributes.None as the fallback argument, and the
                    // result is stored in TextItemsView's FontAttributes.
                    if ( bindable is TextItemsView )
                    {
                        var newFontAttributes = newValue as string;
                        if ( newFontAttributes != null )
                        {
                            if ( newFontAttributes.ToLowerInvariant() == "initial" )
                            {
                                bindable.ClearValue( TextItemsView.FontAttributesProperty );
                            }
                            else
                            {
                                bindable.SetValue( TextItemsView.FontAttributesProperty, newFontAttributes.ConvertToEnum<FontAttributes>( FontAttributes.None ) );
                            }
                        }
                    }
                } );

        /// <summary>
        /// CSS Properties that allows us to set the color of our TextItemsView.
        /// </summary>
        public static BindableProperty TextItemsViewTextColorProperty =
            BindableProperty.CreateAttached(
                "TextColor",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // There is no TextItemsView type check here, so the value is written to
                    // whatever object receives it. Blank values are ignored, "initial" clears
                    // TextColor, and other text goes through the palette lookup and
                    // ColorTypeConverter before being set.
                    var newColor = newValue as string;
                    if ( newColor != null && newColor.IsNotNullOrWhiteSpace() )
                    {
                        if ( newColor.ToLowerInvariant() == "initial" )
                        {
                            bindable.ClearValue( TextItemsView.TextColorProperty );
                        }
                        else
                        {
                            var colors = AppState.Current.ColorPalette;
                            if ( colors.ContainsKey( newColor ) )
                            {
                                newColor = colors[newColor];
                            }

                            bindable.SetValue( TextItemsView.TextColorProperty, new ColorTypeConverter().ConvertFromInvariantString( newColor ) );
                        }
                    }
                } );

        /// <summary>
        /// Applies CSS properties to the TextItemsView.
        /// </summary>
        private static void InitializeTextItemsViewCss()
        {
            // "font-style" feeds FontAttributesProperty, and "color" joins a name that
            // PersonPicker also uses. Each entry carries its own target type, so the shared list
            // serves both controls.
            AddStyle( typeof( TextItemsView ), "font-family", typeof( CustomCss ), nameof( TextItemsViewFontFamilyProperty ) );
            AddStyle( typeof( TextItemsView ), "font-size", typeof( CustomCss ), nameof( TextItemsViewFontSizeProperty ) );
            AddStyle( typeof( TextItemsView ), "font-style", typeof( CustomCss ), nameof( TextItemsViewFontAttributesProperty ) );
            AddStyle( typeof( TextItemsView ), "color", typeof( CustomCss ), nameof( TextItemsViewTextColorProperty ) );
        }

        #endregion

        private static void InitializeStyledViewCss()
        {
            // The name rock-border-radius maps straight onto StyledView's own
            // CornerRadiusProperty, so the value needs no handler on CustomCss.
            AddStyle( typeof( IxroVo.Cms.StyledView ), "rock-border-radius", typeof( IxroVo.Cms.StyledView ), nameof( IxroVo.Cms.StyledView.CornerRadiusProperty ) );
        }

        /// <summary>
        /// Bindable Property pertaining to CSS for the placeholder text color.
        /// </summary>
        public static BindableProperty EditorPlaceholderTextColorProperty =
            BindableProperty.CreateAttached(
                "rock-placeholder-text-color",
                typeof( string ),
                typeof( InputView ),
                string.Empty,
                BindingMode.OneWay,
                propertyChanged: PlaceholderTextColorChanged );

        /// <summary>
        /// Shares PlaceholderTextColorChanged and the attached name "rock-placeholder-text-color"
        /// with the InputView version; only the declaring target type differs. Two fields are
        /// needed so that each AddStyle call can name its own property.
        /// </summary>
        public static BindableProperty DatePickerPlaceholderTextColorProperty =
            BindableProperty.CreateAttached(
                "rock-placeholder-text-color",
                typeof( string ),
                typeof( IxroVo.Cms.DatePicker ),
                string.Empty,
                BindingMode.OneWay,
                propertyChanged: PlaceholderTextColorChanged );

        /// <summary>
        /// Branches on the control type. InputView covers text inputs with a PlaceholderColor, and
        /// the app's DatePicker has its own PlaceholderColor; any other type is ignored. There is
        /// no "initial" branch, so every non-blank string is resolved through the palette and
        /// parsed.
        /// </summary>
        public static void PlaceholderTextColorChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is InputView view )
            {
                if ( newValue is string newColor && newColor.IsNotNullOrWhiteSpace() )
                {
                    var colors = AppState.Current.ColorPalette;
                    if ( colors.ContainsKey( newColor ) )
                    {
                        newColor = colors[newColor];
                    }

                    Color parsedColor = ( Color ) new ColorTypeConverter().ConvertFromInvariantString( newColor );

                    // Set the placeholder text color.
                    view.PlaceholderColor = parsedColor;
                }
            }
            else if ( bindable is IxroVo.Cms.DatePicker datePicker )
            {
                if ( newValue is string newColor && newColor.IsNotNullOrWhiteSpace() )
                {
                    var colors = AppState.Current.ColorPalette;
                    if ( colors.ContainsKey( newColor ) )
                    {
                        newColor = colors[newColor];
                    }

                    Color parsedColor = ( Color ) new ColorTypeConverter().ConvertFromInvariantString( newColor );

                    // Set the placeholder text color.
                    datePicker.PlaceholderColor = parsedColor;
                }
            }
        }

        private static void InitializePlaceholderTextColorCss()
        {
            AddStyle( typeof( InputView ), "rock-placeholder-text-color", typeof( CustomCss ), nameof( EditorPlaceholderTextColorProperty ) );
            AddStyle( typeof( IxroVo.Cms.DatePicker ), "rock-placeholder-text-color", typeof( CustomCss ), nameof( DatePickerPlaceholderTextColorProperty ) );

            // PersonPicker's "color" already has a CustomCss entry from InitializePersonPickerCss,
            // which Initialize runs earlier. This call appends a second PersonPicker entry for the
            // same name, pointing at PersonPicker's own TextColorProperty. The placeholder name
            // likewise maps directly onto PersonPicker.PlaceholderColorProperty.
            AddStyle( typeof( IxroVo.Cms.PersonPicker ), "color", typeof( IxroVo.Cms.PersonPicker ), nameof( IxroVo.Cms.PersonPicker.TextColorProperty ) );
            AddStyle( typeof( IxroVo.Cms.PersonPicker ), "rock-placeholder-text-color", typeof( IxroVo.Cms.PersonPicker ), nameof( IxroVo.Cms.PersonPicker.PlaceholderColorProperty ) );
        }

        #region Blur Effect

        /// <summary>
        /// Bindable Property for adding blur effect on a view.
        /// </summary>
        /// <remarks>
        /// These are iOS specific blur effects.
        /// <see href="https://developer.apple.com/design/human-interface-guidelines/blurs"/>
        /// https://developer.apple.com/documentation/uikit/uivisualeffectview/visual_effects
        /// </remarks>
        public static BindableProperty RockIosBlurProperty =
            BindableProperty.CreateAttached(
                "RockIosBlurProperty",
                typeof( Rock.Common.Mobile.Enums.IOSBlurStyle ),
                typeof( VisualElement ),
                Rock.Common.Mobile.Enums.IOSBlurStyle.None,
                BindingMode.OneWay,
                propertyChanged: RockIosBlurPropertyChanged );

        /// <summary>
        /// Updates UI to have blur styles. Note that iOS 15 has more blur types available.
        /// </summary>
        /// <param name="bindable">VisualElement that will have the blur effect.</param>
        /// <param name="oldValue">Unused.</param>
        /// <param name="newValue">IOSBlurType.</param>
        private static void RockIosBlurPropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // The value is turned into text and parsed back into IOSBlurStyle, so both an enum
            // value and its name are accepted. A name that does not parse yields null and nothing
            // is added. Each value that does parse adds a new BlurEffect with that style to the
            // element's Effects.
            if ( bindable is VisualElement element )
            {
                var blurType = newValue.ToString().ConvertToEnumOrNull<Rock.Common.Mobile.Enums.IOSBlurStyle>();

                if ( blurType != null )
                {
                    element.Effects.Add( new IxroVo.UI.BlurEffect() { BlurStyle = blurType.Value } );
                }
            }
        }

        /// <summary>
        /// Hook the CSS updates for <see cref="VisualElement"/>.
        /// </summary>
        private static void InitializeGenericVisualElementCss()
        {
            // Registered on VisualElement, so any visual control can take rock-ios-blur.
            AddStyle( typeof( VisualElement ), "rock-ios-blur", typeof( CustomCss ), nameof( RockIosBlurProperty ) );
        }

        #endregion

        #region MessageBubble Styles

        private static void InitializeMessageBubbleCss()
        {
            // The four message bubble colors map straight to MessageBubble's own bindable
            // properties, with inbound and outbound sides styled separately. No CustomCss handler
            // runs, so these get no palette lookup here.
            AddStyle( typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), "-rock-inbound-background-color", typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), nameof( IxroVo.UI.Views.SmsConversation.MessageBubble.InboundBackgroundColorProperty ) );
            AddStyle( typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), "-rock-inbound-text-color", typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), nameof( IxroVo.UI.Views.SmsConversation.MessageBubble.InboundTextColorProperty ) );
            AddStyle( typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), "-rock-outbound-background-color", typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), nameof( IxroVo.UI.Views.SmsConversation.MessageBubble.OutboundBackgroundColorProperty ) );
            AddStyle( typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), "-rock-outbound-text-color", typeof( IxroVo.UI.Views.SmsConversation.MessageBubble ), nameof( IxroVo.UI.Views.SmsConversation.MessageBubble.OutboundTextColorProperty ) );
        }
        #endregion

        #region PersonPicker

        /// <summary>
        /// CSS Properties that allows us to style our PersonPicker.
        /// </summary>
        public static BindableProperty PersonPickerFontFamilyProperty =
            BindableProperty.CreateAttached(
                "FontFamily",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // Same pattern as the TextItemsView font family: "initial" clears
                    // PersonPicker's FontFamily, and any other non-null string is set as the
                    // family.
                    if ( bindable is Cms.PersonPicker )
                    {
                        var newFamily = newValue as string;
                        if ( newFamily != null )
                        {
                            if ( newFamily.ToLowerInvariant() == "initial" )
                            {
                                bindable.ClearValue( IxroVo.Cms.PersonPicker.FontFamilyProperty );
                            }
                            else
                            {
                                bindable.SetValue( IxroVo.Cms.PersonPicker.FontFamilyProperty, newFamily );
                            }
                        }
                    }
                } );

        /// <summary>
        /// CSS Properties that allows us to set the size of our PersonPicker.
        /// </summary>
        public static BindableProperty PersonPickerFontSizeProperty =
            BindableProperty.CreateAttached(
                "FontSize",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // Returns early for anything but a PersonPicker. A string is either "initial",
                    // which clears FontSize, or converted by FontSizeConverter, so "14" gives
                    // 14.0. A value that is already a double is forwarded as is; any other type
                    // changes nothing.
                    if ( !( bindable is IxroVo.Cms.PersonPicker ) )
                    {
                        return;
                    }

                    var newSize = newValue as string;

                    if ( newSize != null )
                    {
                        if ( newSize.ToLowerInvariant() == "initial" )
                        {
                            bindable.ClearValue( IxroVo.Cms.PersonPicker.FontSizeProperty );
                        }
                        else
                        {
                            bindable.SetValue( IxroVo.Cms.PersonPicker.FontSizeProperty, ( double ) new FontSizeConverter().ConvertFromInvariantString( newSize ) );
                        }
                    }
                    else
                    {
                        if ( newValue is double newSizeDouble )
                        {
                            bindable.SetValue( IxroVo.Cms.PersonPicker.FontSizeProperty, newSizeDouble );
                        }
                    }
                } );

        /// <summary>
        /// CSS Properties that allows us to set the bold/italic of our PersonPicker.
        /// </summary>
        public static BindableProperty PersonPickerFontAttributesProperty =
            BindableProperty.CreateAttached(
                "FontAttributes",
                typeof( string ),
                typeof( CustomCss ),
                "",
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // Mirrors the TextItemsView handler. "initial" clears FontAttributes, and
                    // other text is converted with ConvertToEnum, with FontAttributes.None as the
                    // fallback argument.
                    if ( bindable is IxroVo.Cms.PersonPicker )
                    {
                        var newFontAttributes = newValue as string;
                        if ( newFontAttributes != null )
                        {
                            if ( newFontAttributes.ToLowerInvariant() == "initial" )
                            {
                                bindable.ClearValue( IxroVo.Cms.PersonPicker.FontAttributesProperty );
                            }
                            else
                            {
                                bindable.SetValue( IxroVo.Cms.PersonPicker.FontAttributesProperty, newFontAttributes.ConvertToEnum<FontAttributes>( FontAttributes.None ) );
                            }
                        }
                    }
                } );

        /// <summary>
        /// CSS Properties that allows us to set the color of our PersonPicker.
        /// </summary>
        public static BindableProperty PersonPickerTextColorProperty =
            BindableProperty.CreateAttached(
                "TextColor",
                typeof( Color ),
                typeof( CustomCss ),
                null,
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    // Declared as Color, yet strings and Color values are both handled. A
                    // non-blank string is either "initial", which clears PersonPicker's TextColor,
                    // or a palette key or color text that is resolved and parsed. Otherwise a
                    // Color instance is copied across, and null or other types change nothing.
                    if ( !( bindable is IxroVo.Cms.PersonPicker ) )
                    {
                        return;
                    }

                    var newColorString = newValue as string;

                    // Check if the new value is a string
                    if ( newColorString != null && newColorString.IsNotNullOrWhiteSpace() )
                    {
                        if ( newColorString.ToLowerInvariant() == "initial" )
                        {
                            bindable.ClearValue( IxroVo.Cms.PersonPicker.TextColorProperty );
                        }
                        else
                        {
                            var colors = AppState.Current.ColorPalette;
                            if ( colors.ContainsKey( newColorString ) )
                            {
                                newColorString = colors[newColorString];
                            }

                            var newColor = new ColorTypeConverter().ConvertFromInvariantString( newColorString ) as Color;

                            bindable.SetValue( IxroVo.Cms.PersonPicker.TextColorProperty, newColor );
                        }
                    }
                    else
                    {
                        var newColor = newValue as Color;
                        if ( newColor != null )
                        {
                            bindable.SetValue( IxroVo.Cms.PersonPicker.TextColorProperty, newColor );
                        }
                    }
                } );

        /// <summary>
        /// Update CSS styles for <see cref="IxroVo.Cms.PersonPicker"/>.
        /// </summary>
        private static void InitializePersonPickerCss()
        {
            // These properties use the CustomCss class for their CSS properties.
            AddStyle( typeof( IxroVo.Cms.PersonPicker ), "font-family", typeof( CustomCss ), nameof( PersonPickerFontFamilyProperty ) );
            AddStyle( typeof( IxroVo.Cms.PersonPicker ), "font-size", typeof( CustomCss ), nameof( PersonPickerFontSizeProperty ) );
            AddStyle( typeof( IxroVo.Cms.PersonPicker ), "font-style", typeof( CustomCss ), nameof( PersonPickerFontAttributesProperty ) );
            // This CustomCss "color" entry is added before the PersonPicker-owned one that
            // InitializePlaceholderTextColorCss registers later. Both are in the shared "color"
            // list, and both target PersonPicker.
            AddStyle( typeof( IxroVo.Cms.PersonPicker ), "color", typeof( CustomCss ), nameof( PersonPickerTextColorProperty ) );
        }

        #endregion
        #region Segmentpicker

        private static void InitializeSegmentPickerCss()
        {
            // Both names map onto SegmentPicker's own bindable properties, so the CSS values go to
            // them directly, with no CustomCss handler and no palette lookup.
            AddStyle( typeof( IxroVo.Cms.SegmentPicker ), "-rock-tint-color", typeof( IxroVo.Cms.SegmentPicker ), nameof( IxroVo.Cms.SegmentPicker.TintColorProperty ) );
            AddStyle( typeof( IxroVo.Cms.SegmentPicker ), "-rock-selected-text-color", typeof( IxroVo.Cms.SegmentPicker ), nameof( IxroVo.Cms.SegmentPicker.SelectedTextColorProperty ) );
        }
        #endregion

        #region ResponsiveLayout

        private static void InitializeResponsiveLayoutCss()
        {
            // Row and column spacing of ResponsiveLayout are settable separately through these two
            // names, each tied directly to the layout's own spacing property.
            AddStyle( typeof( IxroVo.Cms.ResponsiveLayout ), "-rock-responsive-layout-row-spacing", typeof( IxroVo.Cms.ResponsiveLayout ), nameof( IxroVo.Cms.ResponsiveLayout.RowSpacingProperty ) );
            AddStyle( typeof( IxroVo.Cms.ResponsiveLayout ), "-rock-responsive-layout-column-spacing", typeof( IxroVo.Cms.ResponsiveLayout ), nameof( IxroVo.Cms.ResponsiveLayout.ColumnSpacingProperty ) );
        }
        #endregion

        #region Picker Styles

        /// <summary>
        /// Update CSS styles for <see cref="Picker"/>.
        /// </summary>
        private static void InitializeRockPickerCss()
        {
            // The -rock-picker-placeholder-color name is routed to TitleColorProperty on this
            // Picker type, which is both the target and the owner of that property.
            AddStyle( typeof( IxroVo.Cms.Picker ), "-rock-picker-placeholder-color", typeof( IxroVo.Cms.Picker ), nameof( IxroVo.Cms.Picker.TitleColorProperty ) );
        }

        #endregion

        #endregion
    }
}

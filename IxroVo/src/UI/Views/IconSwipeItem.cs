using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A swipe item whose whole content is an Icon that takes its family and class from this item
    /// through bindings.
    /// </summary>
    internal class IconSwipeItem : SwipeItemView
    {
        #region Constants

        /// <summary>
        /// The icon class used by the edit item.
        /// </summary>
        public const string IconClassEdit = "pencil-alt";

        /// <summary>
        /// The icon class used by the delete item.
        /// </summary>
        public const string IconClassDelete = "trash-alt";

        /// <summary>
        /// The legacy background color of the edit item.
        /// </summary>
        public static readonly Color BackgroundColorEdit = Color.FromArgb( "#8e8e93" );

        /// <summary>
        /// The legacy background color of the delete item.
        /// </summary>
        public static readonly Color BackgroundColorDelete = Color.FromArgb( "#df0000" );

        #endregion

        #region Properties

        /// <summary>
        /// The IconStyleClass Property
        /// </summary>
        public static readonly BindableProperty IconStyleClassProperty =
            BindableProperty.Create( nameof( IconStyleClass ), typeof( string ), typeof( IconSwipeItem ), string.Empty,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    var control = ( IconSwipeItem ) bindable;

                    // The old class is removed before the new one is added, so changing
                    // IconStyleClass swaps the style rather than stacking several classes.
                    if ( oldValue is string oldStyleClass )
                    {
                        control.Content.RemoveCssClass( oldStyleClass );
                    }

                    // An empty or blank new value only removes the old class and adds nothing.
                    if ( newValue is string newStyleClass && newStyleClass.IsNotNullOrWhiteSpace() )
                    {
                        control.Content.AddCssClass( newStyleClass );
                    }
                } );

        /// <summary>
        /// Gets or sets the icon style class.
        /// </summary>
        /// <value>
        /// The icon style class.
        /// </value>
        public string IconStyleClass
        {
            get => ( string ) GetValue( IconStyleClassProperty );
            set => SetValue( IconStyleClassProperty, value );
        }

        /// <summary>
        /// The IconClass Property
        /// </summary>
        public static readonly BindableProperty IconClassProperty =
            BindableProperty.Create( nameof( IconClass ), typeof( string ), typeof( IconSwipeItem ), default( string ) );

        /// <summary>
        /// Gets or sets the icon class value.
        /// </summary>
        /// <value>
        /// The icon class value.
        /// </value>
        public string IconClass
        {
            get => ( string ) GetValue( IconClassProperty );
            set => SetValue( IconClassProperty, value );
        }

        /// <summary>
        /// The IconFamily Property
        /// </summary>
        public static readonly BindableProperty IconFamilyProperty =
            BindableProperty.Create( nameof( IconFamily ), typeof( IconFamily ), typeof( IconSwipeItem ), IconFamily.FontAwesome );

        /// <summary>
        /// Gets or sets the icon family.
        /// </summary>
        /// <value>
        /// The icon family.
        /// </value>
        public IconFamily IconFamily
        {
            get => ( IconFamily ) GetValue( IconFamilyProperty );
            set => SetValue( IconFamilyProperty, value );
        }

        #endregion

        public IconSwipeItem()
        {
            // Every swipe item carries the "w-64" class so edit and delete actions share the same
            // width.
            this.AddCssClass( "w-64" );

            Content = new Icon
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "title2" );

            // The bindings use this item as their source, so a later change to IconFamily or
            // IconClass updates the icon without rebuilding the content.
            Content.SetBinding( Icon.IconFamilyProperty, new Binding( nameof( IconFamily ), source: this ) );
            Content.SetBinding( Icon.IconClassProperty, new Binding( nameof( IconClass ), source: this ) );
        }

        /// <summary>
        /// Creates a new edit item with standard behavior.
        /// </summary>
        /// <returns></returns>
        public static IconSwipeItem NewEditItem()
        {
            var item =  new IconSwipeItem()
            {
                IconClass = IconClassEdit
            };

            var infoStrongColor = AppState.Current.ColorPalette.GetValueOrDefault( "app-info-strong" );

            // Theme classes are used only outside legacy style mode and only when the palette
            // defines the color; otherwise the fixed legacy background color is applied.
            if ( !ApplicationDetails.UseLegacyStyleMode() && infoStrongColor.IsNotNullOrWhiteSpace() )
            {
                item.AddCssClass( "bg-info-strong" );
                // The style class is set after construction, so the property callback adds it to
                // the icon content that already exists.
                item.IconStyleClass = "text-interface-softest";
            }
            else
            {
                item.BackgroundColor = BackgroundColorEdit;
            }

            return item;
        }

        /// <summary>
        /// Creates a new delete item with standard behavior.
        /// </summary>
        /// <returns></returns>
        public static IconSwipeItem NewDeleteItem()
        {
            var item =  new IconSwipeItem()
            {
                IconClass = IconClassDelete
            };

            // The variable is called infoStrongColor, but it holds the "app-danger-strong" palette
            // entry that the delete item checks.
            var infoStrongColor = AppState.Current.ColorPalette.GetValueOrDefault( "app-danger-strong" );

            if ( !ApplicationDetails.UseLegacyStyleMode() && infoStrongColor.IsNotNullOrWhiteSpace() )
            {
                item.AddCssClass( "bg-danger-strong" );
                item.IconStyleClass = "text-interface-softest";
            }
            else
            {
                item.BackgroundColor = BackgroundColorDelete;
            }

            return item;
        }
    }
}

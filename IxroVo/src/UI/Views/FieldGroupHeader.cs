using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A header displayed above a group of fields that shows a title and
    /// a required indicator, typically used in a form to display if anything has errors.
    /// </summary>
    public class FieldGroupHeader : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// Backing bindable property for <see cref="Text"/>.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create( nameof( Text ),
                typeof( string ), typeof( FieldGroupHeader ),
                defaultValue: null, BindingMode.OneWay );

        /// <summary>
        /// Backing bindable property for <see cref="IsRequired"/>.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ),
                typeof( bool ), typeof( FieldGroupHeader ),
                defaultValue: false, BindingMode.OneWay, null, IsRequiredChanged );

        /// <summary>
        /// Backing bindable property for <see cref="IsValidState"/>.
        /// </summary>
        public static readonly BindableProperty IsValidStateProperty =
            BindableProperty.Create( nameof( IsValidState ),
                typeof( bool ), typeof( FieldGroupHeader ),
                defaultValue: true, BindingMode.OneWay, null, IsValidStateChanged );

        #endregion Bindable Properties

        #region Fields

        /// <summary>
        /// The label containing the text for the header.
        /// </summary>
        private Microsoft.Maui.Controls.Label _textView;

        /// <summary>
        /// The indicator view for specifying that the section is required.
        /// </summary>
        private Microsoft.Maui.Controls.BoxView _indicatorView;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The text display in the header.
        /// </summary>
        /// <seealso cref="TextProperty"/>
        public string Text
        {
            get => ( string ) GetValue( TextProperty );
            set => SetValue( TextProperty, value );
        }

        /// <summary>
        /// Determines context CSS for a invalid state.
        /// </summary>
        /// <seealso cref="IsValidStateProperty"/>
        public bool IsValidState
        {
            get => ( bool ) GetValue( IsValidStateProperty );
            set => SetValue( IsValidStateProperty, value );
        }

        /// <summary>
        /// Gets or sets the CSS class to apply to the title text element.
        /// This will replace all CSS classes currently applied to the
        /// text element.
        /// </summary>
        /// <value>The CSS class to apply to the title text element.</value>
        public string TitleClassOverride { get; set; }

        /// <summary>
        /// Determines if this will have an required indicator and context block CSS.
        /// </summary>
        /// <seealso cref="IsRequiredProperty"/>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        #endregion

        #region View Methods

        private static void IsValidStateChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // This and the next handler switch the "error" and "required" CSS classes so that
            // styles, not code, set the look.
            if ( bindable is FieldGroupHeader header )
            {
                // When IsValidState is true the error class is removed, so the default true state
                // shows no error.
                if ( ( bool ) newValue )
                {
                    header.RemoveCssClass( "error" );
                }
                else
                {
                    header.AddCssClass( "error" );
                }
            }
        }

        private static void IsRequiredChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is FieldGroupHeader header )
            {
                if ( ( bool ) newValue )
                {
                    header.AddCssClass( "required" );
                }
                else
                {
                    header.RemoveCssClass( "required" );
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Content is built only once, on the first attach, so re-parenting keeps the existing
            // views and bindings.
            if ( Parent != null && Content == null )
            {
                UpdateContent();
            }
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            // An infinite width gives nothing to subtract from, so the label is left unlimited in
            // that case.
            if ( !double.IsInfinity( widthConstraint ) && _textView != null )
            {
                // Get the indicator dimensions if they are available.
                var indicatorSize = _indicatorView.DesiredSize.Width;

                // A hidden indicator keeps a width of zero and so takes no space from the label.
                if ( indicatorSize == 0.0 && _indicatorView.IsVisible )
                {
                    // The first time we are being measured the actual size of the indicator
                    // will be zero since it hasn't been measured. To work around this, measure
                    // it manually so we have an estimated desired size.
                    indicatorSize = ( ( IView ) _indicatorView ).ComputeDesiredSize( widthConstraint, heightConstraint ).Width;
                }

                // Set the maximum width of the text view to account for the indicator.
                _textView.MaximumWidthRequest = widthConstraint - indicatorSize;
            }

            return base.MeasureOverride( widthConstraint, heightConstraint );
        }

        /// <summary>
        /// Updates the content of this control.
        /// </summary>
        private void UpdateContent()
        {
            var grid = new Microsoft.Maui.Controls.Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition()
                }
            }.AddCssClass( "gap-column-4" );

            _textView = new Microsoft.Maui.Controls.Label
            {
                HorizontalOptions = LayoutOptions.Start
            };
            // TitleClassOverride is read only here, so changing it after the content is built has
            // no effect.
            if ( TitleClassOverride.IsNotNullOrWhiteSpace() )
            {
                _textView.AddCssClass( TitleClassOverride );
            }
            else
            {
                _textView.AddCssClass( "title text-interface-stronger body bold" );
            }
            _textView.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( Text ), source: this ) );

            // The Auto first column sizes to the text, which keeps the indicator right after the
            // title rather than at the far edge.
            grid.Add( _textView, 0, 0 );

            _indicatorView = new Microsoft.Maui.Controls.BoxView
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            }.AddCssClass( "required-indicator" );

            grid.Add( _indicatorView, 1, 0 );

            Content = grid;
        }

        #endregion
    }
}

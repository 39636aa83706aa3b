using System.Runtime.CompilerServices;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.ExtensionMethods;
using IxroVo.Utilities;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A label, validation, and input field for attribute values.
    /// </summary>
    [ContentProperty( nameof( Content ) )]
    public class FormField : Grid
    {
        #region Fields

        /// <summary>
        /// Protected so it can be bound to the content field's Label while a parent is set; Title
        /// then follows the field's label.
        /// </summary>
        protected static readonly BindableProperty TitleProperty =
            BindableProperty.Create( nameof( Title ), typeof( string ), typeof( FormField ), string.Empty );

        private bool _showTitle = true;

        private double? _titleWidth;

        private View _content;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a title for the field.
        /// </summary>
        public string Title
        {
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        /// <summary>
        /// Gets or sets whether the title should show.
        /// </summary>
        public bool ShowTitle
        {
            get => _showTitle;
            set
            {
                // Raising the change notifications lets OnPropertyChanged rebuild the layout and
                // required styling.
                OnPropertyChanging();
                _showTitle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The maximum width the title should use.
        /// </summary>
        public double? TitleWidth
        {
            get => _titleWidth;
            set
            {
                OnPropertyChanging();
                _titleWidth = value;
                OnPropertyChanged();
            }
        }

        public View Content
        {
            get => _content;
            set
            {
                // Assigning the same view again returns early, so handlers are never attached
                // twice.
                if ( value == _content )
                {
                    return;
                }

                // Remove bindings and event handlers on the current field.
                if ( _content is IRockField oldField && Parent != null )
                {
                    RemoveBinding( TitleProperty );
                    oldField.ValidationUpdated -= Field_ValidationUpdated;
                    _content.Unfocused -= Control_Unfocused;
                }

                OnPropertyChanging();
                _content = value;

                if ( _content != null )
                {
                    // Content is centred vertically so it lines up with the title in the grouped
                    // row.
                    _content.VerticalOptions = LayoutOptions.Center;
                }

                if ( _content is IRockField newField && Parent != null )
                {
                    SetBinding( TitleProperty, new Binding( nameof( IRockField.Label ), source: newField ) );
                    newField.ValidationUpdated += Field_ValidationUpdated;
                    _content.Unfocused += Control_Unfocused;
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether to follow grouped styling practices.
        /// </summary>
        public bool Grouped => ShowTitle && Title.IsNotNullOrWhiteSpace();

        /// <summary>
        /// Gets a value indicating whether the content reports itself as unlabeled.
        /// </summary>
        public bool Unlabeled => Content is IRockField rockField && rockField.Unlabeled;

        public bool IsValidState { get; private set; } = true;

        protected IView TitleView { get; private set; }

        protected IView RequiredMarker { get; private set; }

        #endregion

        #region Constructors

        public FormField()
        {
            this.AddCssClass( "form-field" );
        }

        public FormField( View view ) : this()
        {
            Content = view;
        }

        public FormField( string title, View view ) : this( view )
        {
            Title = title;
        }

        #endregion

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Hookup bindings if we're getting a parent.
            if ( Parent != null )
            {
                // This mirrors the Content setter, which skipped attaching while no parent was
                // set.
                if ( _content is IRockField newField && Parent != null )
                {
                    SetBinding( TitleProperty, new Binding( nameof( IRockField.Label ), source: newField ) );
                    newField.ValidationUpdated += Field_ValidationUpdated;
                    _content.Unfocused += Control_Unfocused;
                }
            }
            else
            {
                // Remove bindings and event handlers if we're getting removed from a parent.
                if ( _content is IRockField oldField )
                {
                    RemoveBinding( TitleProperty );
                    oldField.ValidationUpdated -= Field_ValidationUpdated;
                    _content.Unfocused -= Control_Unfocused;
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( Content ) || propertyName == nameof( ShowTitle ) )
            {
                // An unlabeled required field still gets the required style even when the title is
                // hidden.
                if ( ( ShowTitle || Unlabeled ) && Content is IRockField field && field.IsRequired )
                {
                    this.AddCssClass( "required" );
                }
                else
                {
                    this.RemoveCssClass( "required" );
                }

                ConfigureContent();
            }
            else if ( propertyName == nameof( Title ) || propertyName == nameof( IsVisible ) )
            {
                ConfigureContent();
            }
            else if ( propertyName == nameof( TitleWidth ) )
            {
                InvalidateMeasure();
            }
        }

        #region Private View Methods

        private void ResetViewState()
        {
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            // Removes all children, so every layout pass rebuilds the title, marker and expander
            // views from scratch.
            Clear();
        }

        private void UpdateIndividualLayout()
        {
            ColumnDefinitions.Add( new ColumnDefinition( GridLength.Star ) );
            this.Add( Content, 0 );
        }

        private void UpdateGroupedLayout()
        {
            // These classes are added but never removed here, so they stay if the field later
            // switches to the individual layout.
            this.AddCssClass( "gap-column-16" );
            this.AddCssClass( "grouped" );

            ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );

            // Create a nested grid to use since Grouped requires 2 columns and 1 row, which just
            // make expand/hide requires spans.
            var titleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Auto ),
                    new ColumnDefinition( GridLength.Auto ),
                },
                HorizontalOptions = LayoutOptions.Start,
            }.AddCssClass( "gap-column-4" );

            titleGrid.Add( GetRequiredMarker(), 0 );
            titleGrid.Add( GetTitleView(), 1 );

            this.Add( titleGrid, 0 );

            if ( Content is IFieldCustomLayout customLayout )
            {
                // Custom-layout content sits directly in the second column with no expander beside
                // it.
                Content.HorizontalOptions = customLayout.GroupedLayoutOptions;
                ColumnDefinitions.Add( new ColumnDefinition( GridLength.Star ) );
                this.Add( Content, 1 );
            }
            else
            {
                // Column 1 is the expander that fills the free space, and column 2 is the content
                // at its natural width.
                ColumnDefinitions.Add( new ColumnDefinition( GridLength.Star ) );
                ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );
                this.Add( GetExpanderView(), 1 );
                this.Add( Content, 2 );
            }
        }

        private void ConfigureContent()
        {
            /*
             * For layout logic, we are copying the Xamarin forms implementation of the
             * LabeledContainer - https://github.com/xamarin/Xamarin.Forms/blob/master/Xamarin.Forms.Core/LabeledContainerView.cs
             * (These existed prior to NET MAUI)
             */
            ResetViewState();

            // Hidden or empty fields are left with no children and no definitions.
            if ( Content == null || !IsVisible )
            {
                return;
            }

            // Legacy mode uses padding.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                Padding = new Thickness( 12 );
            }

            if ( Grouped )
            {
                UpdateGroupedLayout();
            }
            else
            {
                UpdateIndividualLayout();
            }

            // Hook into a couple common state changes that won't refresh the layout
            // from above. Text is not bindable, so need to know when it changes. Dates
            // are bindable, but don't return size changes, so not sure it'd be important
            // to reflow layout since the picker isn't growing or shrinking - there really
            // aren't any state changes that affect the layout. Just leaving it here if
            // there are more that need to be hooked in.
            if ( Content is InputView inputView )
            {
                // Each rebuild subscribes another handler, so repeated configuration adds more
                // re-measure calls per text change.
                inputView.TextChanged += ( s, e ) => InvalidateMeasure();
            }
            else if ( Content is Picker picker )
            {
                picker.SelectedIndexChanged += ( s, e ) => InvalidateMeasure();
            }
            else if ( Content is DatePicker datePicker )
            {
                datePicker.DateSelected += ( s, e ) => InvalidateMeasure();
            }
        }

        /// <summary>
        /// The marker shown beside the title of a required field.
        /// </summary>
        private View GetRequiredMarker()
        {
            var marker = new BoxView
            {
                VerticalOptions = LayoutOptions.Center,
            }.AddCssClass( "required-indicator" );

            RequiredMarker = marker;

            return marker;
        }

        /// <summary>
        /// The label object.
        /// </summary>
        private View GetTitleView()
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                LineHeight = 1,
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( "title text-interface-stronger body bold" );

            label.SetBinding( Label.TextProperty, new Binding( nameof( Title ), source: this ) );
            label.SetBinding( IsVisibleProperty, new Binding( nameof( ShowTitle ), source: this ) );

            // Input views wait until they are ready before focusing; other controls are focused at
            // once.
            var command = Content is InputView property
                ? new Command( () => property.FocusWhenReady() )
                : new Command( ( ve ) => Content.Focus() );

            // Kept so ArrangeOverride can measure the title's desired width.
            TitleView = label;

            label.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = command
            } );

            return label;
        }

        /// <summary>
        /// The expander view that fills the space between the title and the content
        /// and focuses the content when tapped.
        /// </summary>
        private View GetExpanderView()
        {
            var expanderView = new ContentView
            {
                HorizontalOptions = LayoutOptions.Fill
            };

            var command = Content is InputView property
                ? new Command( () => property.FocusWhenReady() )
                : new Command( ( ve ) => Content.Focus() );

            expanderView.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = command
            } );

            return expanderView;
        }

        #endregion

        #region Event Handlers

        protected override Size ArrangeOverride( Rect bounds )
        {
            var size = base.ArrangeOverride( bounds );

            // Width is only limited when a visible title shares the row with the content.
            if ( Title.IsNullOrWhiteSpace() || !ShowTitle || Unlabeled )
            {
                return size;
            }

            // A maximum width that is already set (e.g. by the theme) is left alone.
            if ( Content == null || Content.MaximumWidthRequest != double.PositiveInfinity )
            {
                return size;
            }

            // Without the marker and title views there is nothing to measure against.
            if ( RequiredMarker == null || TitleView == null )
            {
                return size;
            }

            // Get some sizes.
            Size markerSize = RequiredMarker.DesiredSize;
            Size titleSize = TitleView.DesiredSize;

            // How much space remains for the content after the marker and the title.
            double titleSpace = size.Width - markerSize.Width - titleSize.Width;
            titleSpace -= ( 1 * ColumnSpacing );
            titleSpace -= Padding.HorizontalThickness;

            Content.MaximumWidthRequest = titleSpace;

            return size;
        }

        private void Control_Unfocused( object sender, FocusEventArgs e )
        {
            ( ( IRockValidation ) sender ).Validate();
        }

        private void Field_ValidationUpdated( object sender, ValidationUpdatedEventArgs e )
        {
            // The CSS class and change notification fire only on a real change between valid and
            // invalid, not on every validation pass.
            if ( e.Result.IsValid != IsValidState )
            {
                IsValidState = e.Result.IsValid;

                if ( IsValidState )
                {
                    this.RemoveCssClass( "error" );
                }
                else
                {
                    this.AddCssClass( "error" );
                }

                OnPropertyChanged( nameof( IsValidState ) );
            }
        }

        #endregion
    }
}

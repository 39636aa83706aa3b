/*
 * A horizontal layout control that shows the text of the chosen items next to a chevron icon, and
 * opens a cover-sheet page of checkboxes when it is tapped or focused. The selection is stored as
 * SelectedValues, a list of strings, and SelectedItems is worked out from it by matching Items by
 * value, ignoring case. On the page, each item is wrapped in a WrappedSelection that notifies when
 * toggled, and the page then raises SelectionChanged. The control answers by replacing
 * SelectedValues with a new list, and that property's change callback refreshes the label and
 * notifies the derived properties. Validation builds a FluentValidation validator on each call and
 * reports every result through ValidationUpdated.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using FluentValidation;
using FluentValidation.Results;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides a control that will allow the user to select multiple items
    /// from a list.
    /// </summary>
    [ContentProperty( nameof( Items ) )]
#pragma warning disable CS0612// Type or member is obsolete
    public class MultiPicker : StackLayout, IRockField, IRockValidation
#pragma warning restore CS0612// Type or member is obsolete
    {
        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ),
                typeof( string ),
                typeof( MultiPicker ),
                string.Empty,
                 BindingMode.OneWay );

        /// <summary>
        /// The is required property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ),
                typeof( bool ),
                typeof( MultiPicker ),
                false,
                 BindingMode.OneWay );

        /// <summary>
        /// The selected values property.
        /// </summary>
        public static readonly BindableProperty SelectedValuesProperty =
            BindableProperty.Create(
                nameof( SelectedValues ),
                typeof( IList<string> ),
                typeof( MultiPicker ),
                defaultValue: new List<string>(),
                defaultBindingMode: BindingMode.TwoWay,
                coerceValue: ( _, value ) =>
                {
                    // providing a default value for 'SelectedItems' is
                    // difficult to write declaratively, so this
                    // causes 'null' to default to an empty list
                    return value ?? new List<string>();
                },
                propertyChanged: OnSelectedValuesChanged );

        /// <summary>
        /// Called when SelectedItems property is changed.
        /// </summary>
        /// <param name="bindable">The MultiPicker that was changed.</param>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The current value.</param>
        static void OnSelectedValuesChanged( BindableObject bindable, object oldValue, object newValue )
        {
            ( ( MultiPicker ) bindable ).UpdateSelectionText();
            ( ( MultiPicker ) bindable ).OnPropertyChanged( nameof( SelectedItems ) );
            ( ( MultiPicker ) bindable ).OnPropertyChanged( nameof( SelectedValuesAsDelimited ) );
        }

        /// <summary>
        /// The Unlabeled property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ),
                typeof( bool ),
                typeof( MultiPicker ),
                false,
                 BindingMode.OneWay );

        /// <summary>
        /// Gets or sets whether or not this control needs a label.
        /// </summary>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// The label for this control.
        /// </summary>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// Gets or sets whether or not this field is required.
        /// </summary>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// The Items associated with this control.
        /// </summary>
        public IList<PickerItem> Items { get; }

        /// <summary>
        /// Gets the currently selected items.
        /// </summary>
        public IEnumerable<PickerItem> SelectedItems
        {
            get
            {
                // The match ignores case, so a selected value "A" picks the item whose Value is
                // "a". The result follows the order of Items, not the order of SelectedValues.
                var lowerValues = SelectedValues.Select( v => v.ToLower() ).ToList();
                return this.Items.Where( i => lowerValues.Contains( i.Value.ToLower() ) );
            }
        }

        /// <summary>
        /// Gets or sets the currently selected values.
        /// </summary>
        [TypeConverter( typeof( ListStringTypeConverter ) )]
        public IList<string> SelectedValues
        {
            // The coerceValue callback turns a null assignment into an empty list, so readers such
            // as SelectedItems and SelectedValuesAsDelimited do not need a null check.
            get => ( IList<string> ) GetValue( SelectedValuesProperty );
            set => SetValue( SelectedValuesProperty, value );
        }

        /// <summary>
        /// Gets the <see cref="SelectedValues"/> as a comma delimited list of values.
        /// </summary>
        public string SelectedValuesAsDelimited => string.Join( ",", SelectedValues );

        private readonly Label _label;

        public MultiPicker()
        {
            // Children are added in order: the label fills the remaining width on the left, and
            // the chevron icon sits at the end.
            Orientation = StackOrientation.Horizontal;

            _label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Children.Add( _label );

            Children.Add( new Icon
            {
                IconClass = "chevron-down",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            } );

            // Items is an ObservableCollection, so items added after SelectedValues has been set,
            // for example content items set through ContentProperty, still refresh the label text.
            var items = new ObservableCollection<PickerItem>();
            items.CollectionChanged += Items_CollectionChanged;
            Items = items;

            // _label and Items must both be assigned before this call, because UpdateSelectionText
            // reads Items and writes _label. With the default empty selection, the label gets " ".
            UpdateSelectionText();

            // add ability to respond to taps on label
            var tap = new TapGestureRecognizer();
            tap.Tapped += TapGesture_Tapped;
            GestureRecognizers.Add( tap );

            // visual studio requires this to compile without throwing a warning
#pragma warning disable 618
            FocusChangeRequested += RockMultiPicker_FocusChangeRequested;
#pragma warning restore 618
        }

        /// <summary>
        /// Opens the picker control.
        /// </summary>
        protected async Task OpenPicker()
        {
            // Each open creates a new page, and that page wraps the items as they are at this
            // moment. The handlers below are attached to that page only.
            var page = new SelectMultiplePage( Items );
            // The selection is set before SelectionChanged is subscribed, so loading the current
            // selection does not write back into SelectedValues. The values passed in come from
            // the items themselves, so they keep the items' own casing for the page's
            // case-sensitive match.
            page.SetSelection( SelectedItems.Select( i => i.Value ) );
            page.SelectionChanged += SelectMultiple_SelectionChanged;
            page.Disappearing += SelectMultiple_Disappearing;
            page.FieldLabel = this.Label;

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), page, new ShowCoverSheetParameters
            {
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( async () =>
                    {
                        // Each checkbox toggle is already applied to SelectedValues as it happens,
                        // so Done only closes the sheet.
                        await CoverSheetHelper.DismissClosestCoverSheetAsync( page );
                    } )
                },
                SecondaryActionButton = null
            }, false, true );
        }

        /// <summary>
        /// Updates the text being displayed.
        /// </summary>
        void UpdateSelectionText()
        {
            // Example: Items are ("a","Apple") and ("b","Banana"), and SelectedValues is
            // ["B","a"]. The texts come out as "Apple, Banana". When nothing matches, a single
            // space is written instead of empty text.
            var selectedValues = SelectedItems.Select( i => i.Value ).ToList();
            var text = string.Join( ", ", Items.Where( i => selectedValues.Contains( i.Value ) ).Select( i => i.Text ) );
            _label.Text = text != string.Empty ? text : " ";
        }

        /// <summary>
        /// Get the field validator that ensures this control has valid data.
        /// </summary>
        /// <returns>An instance of <see cref="InlineValidator{TFieldControl}"/> that represents the validator for this field.</returns>
        protected virtual InlineValidator<MultiPicker> GetValidator()
        {
            // The validator is rebuilt on each call, so the current IsRequired and Label values
            // are used. When IsRequired is false it has no rules and always passes.
            var validator = new InlineValidator<MultiPicker>();

            /* Check for required fields first. */
            if ( IsRequired )
            {
                // The rule checks SelectedItems, not SelectedValues, so values that match no item
                // do not count as a selection.
                validator.RuleFor( p => p.SelectedItems )
                    .Must( p => p.Any() )
                    .WithMessage( $"{Label} is required." );
            }

            return validator;
        }

        /// <inheritdoc/>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <inheritdoc/>
        public ValidationResult Validate()
        {
            var validator = GetValidator();
            var results = validator.Validate( this );

            // The event is raised whether validation passed or failed, with the full result.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        /// <inheritdoc/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var validator = GetValidator();
            var results = await validator.ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        /// <summary>
        /// Only a request to gain focus opens the picker. Result is set to true once the
        /// cover-sheet call has finished.
        /// </summary>
        private async void RockMultiPicker_FocusChangeRequested( object sender, VisualElement.FocusRequestArgs e )
        {
            if ( e.Focus )
            {
                await OpenPicker();

                e.Result = true;
            }
        }

        private async void TapGesture_Tapped( object sender, EventArgs e )
        {
            await OpenPicker();
        }

        private void SelectMultiple_Disappearing( object sender, EventArgs e )
        {
        }

        private void SelectMultiple_SelectionChanged( object sender, EventArgs e )
        {
            // A new list is built each time, so SetValue sees a different reference and
            // OnSelectedValuesChanged runs. This updates the control's text live while the page is
            // open.
            SelectedValues = ( ( SelectMultiplePage ) sender ).GetSelection().ToList();
        }

        private void Items_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            UpdateSelectionText();
        }

        /// <summary>
        /// A page with an optional header label above a ListView of checkbox rows, one row per item
        /// given at construction.
        /// </summary>
        class SelectMultiplePage : ContentPage
        {
            private string _fieldLabel;

            /// <summary>
            /// The wrappers are created once in the constructor, so later changes to the item
            /// collection do not show on an open page.
            /// </summary>
            private readonly List<WrappedSelection> _wrappedItems;

            public event EventHandler SelectionChanged;

            public string FieldLabel
            {
                get
                {
                    return _fieldLabel;
                }
                set
                {
                    // Property-change events fire only when the value actually differs. The header
                    // label's bindings depend on those events.
                    if ( _fieldLabel != value )
                    {
                        OnPropertyChanging( nameof( FieldLabel ) );
                        _fieldLabel = value;
                        OnPropertyChanged( nameof( FieldLabel ) );
                    }
                }
            }

            /// <summary>
            /// Every item starts unselected, and each wrapper's PropertyChanged is hooked so that a
            /// toggle raises SelectionChanged.
            /// </summary>
            public SelectMultiplePage( IEnumerable<PickerItem> items )
            {
                this.BackgroundColor = Colors.White;

                /* Wrap all the item values with an INPC object so they will notify their selected state. */
                _wrappedItems = items.Select( item => new WrappedSelection { Item = item, IsSelected = false } ).ToList();

                /* Hook up to the property changed event so we can fire our selected changed event. */
                _wrappedItems.ForEach( wi => wi.PropertyChanged += WrappedItem_PropertyChanged );

                var listView = new ListView
                {
                    ItemsSource = _wrappedItems,
                    ItemTemplate = new DataTemplate( typeof( WrappedItemSelectionTemplate ) ),
                    HasUnevenRows = true,
                    BackgroundColor = Colors.White,
                };

                // Tapping a row flips its IsSelected. SelectedItem is then cleared so the same row
                // can be tapped again. Clearing it raises ItemSelected again with null, which the
                // check at the top ignores.
                listView.ItemSelected += ( object sender, SelectedItemChangedEventArgs e ) =>
                {
                    if ( e.SelectedItem == null )
                    {
                        return;
                    }

                    var wrappedItem = ( WrappedSelection ) e.SelectedItem;

                    wrappedItem.IsSelected = !wrappedItem.IsSelected;

                    ( ( ListView ) sender ).SelectedItem = null;
                };

                var headerLabel = new Label { HorizontalTextAlignment = TextAlignment.Center }
                    .AddCssClass( "header-text", true );
                headerLabel.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( FieldLabel ), source: this ) );
                // The header is shown only when FieldLabel is not null, empty or whitespace.
                headerLabel.SetBinding( IsVisibleProperty, new Binding( nameof( FieldLabel ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: this ) );

                Content = new StackLayout
                {
                    Children =
                    {
                        headerLabel,
                        listView
                    }
                };
            }

            /// <summary>
            /// Matching here is exact and case-sensitive. Each wrapper whose state actually changes
            /// raises SelectionChanged.
            /// </summary>
            public void SetSelection( IEnumerable<string> values )
            {
                foreach ( var wrappedItem in _wrappedItems )
                {
                    wrappedItem.IsSelected = values.Contains( wrappedItem.Item.Value );
                }
            }

            public IEnumerable<string> GetSelection()
            {
                // This returns a lazy sequence in item order, read from the wrappers' state at the
                // time it is enumerated.
                return _wrappedItems.Where( item => item.IsSelected ).Select( wrappedItem => wrappedItem.Item.Value );
            }

            private void WrappedItem_PropertyChanged( object sender, PropertyChangedEventArgs e )
            {
                if ( e.PropertyName == nameof( WrappedSelection.IsSelected ) )
                {
                    SelectionChanged?.Invoke( this, EventArgs.Empty );
                }
            }
        }

        class WrappedItemSelectionTemplate : ViewCell
        {
            public WrappedItemSelectionTemplate()
            {
                var label = new CheckBoxWithTitle
                {
                    Margin = new Thickness( 15, 6 )
                };
                // Both bindings are paths relative to the cell's BindingContext, which is the
                // WrappedSelection for that row.
                label.SetBinding( CheckBoxWithTitle.TextProperty, $"{nameof( WrappedSelection.Item )}.{nameof( PickerItem.Text )}" );
                label.SetBinding( CheckBoxWithTitle.IsCheckedProperty, nameof( WrappedSelection.IsSelected ) );
                View = label;
            }
        }

        class WrappedSelection : INotifyPropertyChanged
        {
            private bool _isSelected;

            public PickerItem Item { get; set; }

            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    if ( _isSelected != value )
                    {
                        _isSelected = value;
                        // PropertyChanged starts as an empty delegate, so it can be invoked here
                        // without a null check.
                        PropertyChanged.Invoke( this, new PropertyChangedEventArgs( nameof( IsSelected ) ) );
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged = ( a, b ) => { };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Rock;
using IxroVo.UI;
using FluentValidation;
using FluentValidation.Results;
using System.Threading.Tasks;
using System.Threading;

namespace IxroVo.Cms
{
    /// <summary>
    /// Picker control that implements Lava that allows the user to select an item from predefined list.
    /// </summary>
    [ContentProperty( "Items" )]
    public class Picker : IxroVo.UI.Views.BorderlessPicker, IRockField, IRockValidation, IRockPlaceholderField
    {
        /// <summary>
        /// Use a single blank item. This way the CollectionChanged and PropertyChanged
        /// methods can check for the item and handle it properly.
        /// </summary>
        private PickerItem _blankItem;

        /// <summary>
        /// Called when the selected value changes.
        /// </summary>
        private static void OnSelectedValueChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // SelectedValue can be bound or set before the picker is attached; until a parent
            // exists the items may not be final, so matching is deferred to OnParentSet, which
            // performs the same update once attached.
            if ( ( ( Picker ) bindable ).Parent != null )
            {
                ( (Picker)bindable ).UpdateSelectedItem();
                ( (Picker)bindable ).OnPropertyChanged( "SelectedValueAsInt" );
                ( (Picker)bindable ).OnPropertyChanged( "SelectedValueAsGuid" );
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show blank item].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show blank item]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowBlankItem
        {
            get => ( bool ) GetValue( ShowBlankItemProperty );
            set => SetValue( ShowBlankItemProperty, value );
        }

        #region Bindable Properties
        /// <summary>
        /// Backing field for the <see cref="Label"/> property.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ), typeof( string ), typeof( Picker ), string.Empty );

        /// <summary>
        /// Backing field for the <see cref="IsRequired"/> property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( Picker ), false );

        /// <summary>
        /// Backing field for the <see cref="SelectedValue"/> property.
        /// </summary>
        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create( nameof( SelectedValue ), typeof( string ), typeof( Picker ), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedValueChanged);

        /// <summary>
        /// Backing field for the <see cref="Unlabeled"/> property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( Picker ), false );

        /// <summary>
        /// Backing field for the <see cref="ShowBlankItem"/> property.
        /// </summary>
        public static readonly BindableProperty ShowBlankItemProperty =
            BindableProperty.Create( nameof( ShowBlankItem ), typeof( bool ), typeof( Picker ), false );

        #endregion Bindable Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Picker"/> is unlabeled.
        /// </summary>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// Gets or sets the label to display to the user before the field.
        /// </summary>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is required to supply an answer.
        /// </summary>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public IList<PickerItem> Items { get; private set; }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public new PickerItem SelectedItem
        {
            get => ( PickerItem ) base.SelectedItem;
            set => SelectedValue = value?.Value;
        }

        /// <summary>
        /// Gets or sets the selected item's string value.
        /// </summary>
        /// <value>
        /// The selected items string value.
        /// </value>
        public string SelectedValue
        {
            get => ( string ) GetValue( SelectedValueProperty );
            set => SetValue( SelectedValueProperty, value );
        }


        /// <summary>
        /// Gets the integer selected value.
        /// </summary>
        public int? SelectedValueAsInt => SelectedItem?.Value.AsIntegerOrNull();

        /// <summary>
        /// Gets the selected value as a GUID.
        /// </summary>
        public Guid? SelectedValueAsGuid => SelectedItem?.Value.AsGuidOrNull();

        /// <summary>
        /// Initializes a new instance of the <see cref="Picker"/> class.
        /// </summary>
        public Picker()
        {
            // The default source is an ObservableCollection so that InsertBlankItem can insert the
            // blank item into it and raise CollectionChanged; other writable source types get the
            // blank item in Items instead.
            ItemsSource = new ObservableCollection<PickerItem>();

            // Items display PickerText rather than Text so that an empty or null text still
            // renders as a single space instead of a collapsed row.
            ItemDisplayBinding = new Binding( nameof( PickerItem.PickerText ) );

            this.AddCssClass( "text-interface-strong body" );
        }

        /// <summary>
        /// Called when the parent is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Detaching also raises this override with a null parent; the blank item, selection
            // and derived values are only refreshed while attached.
            if ( Parent != null )
            {
                if ( ShowBlankItem && Items != null )
                {
                    InsertBlankItem();
                }

                UpdateSelectedItem();

                OnPropertyChanged( nameof( SelectedValueAsInt ) );
                OnPropertyChanged( nameof( SelectedValueAsGuid ) );
            }
        }

        protected override void OnPropertyChanging( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanging( propertyName );

            // The handler is removed from the outgoing collection before the swap, so an old
            // source that keeps changing no longer rebuilds or reselects this picker.
            if ( propertyName == nameof( ItemsSource ) )
            {
                if ( ItemsSource is INotifyCollectionChanged collection )
                {
                    collection.CollectionChanged -= Items_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Called when the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( ItemsSource ) )
            {
                // A null source leaves Items null; SetSelection and InsertBlankItem read
                // Items.Count without a null check, so they must not run in that state.
                if ( ItemsSource == null )
                {
                    Items = null;
                }
                else if ( ItemsSource is IList<PickerItem> list )
                {
                    // When the source already holds PickerItem objects it is shared rather than
                    // copied, so Items and ItemsSource are the same instance and later edits
                    // appear in both.
                    this.Items = list;
                }
                else
                {
                    //
                    // Wrap the items source in a list of picker items.
                    // This list is rebuilt when the ItemsSource collection changes.
                    //
                    Items = new List<PickerItem>( ItemsSource.Cast<object>().Select( a => new PickerItem( a.ToString() ) ).ToList() );
                }

                // Subscribing after Items is assigned lets Items_CollectionChanged compare Items
                // with ItemsSource to decide whether a rebuild is needed.
                if ( ItemsSource != null && ItemsSource is INotifyCollectionChanged coll )
                {
                    coll.CollectionChanged += Items_CollectionChanged;
                }

                if ( ShowBlankItem && Items != null )
                {
                    InsertBlankItem();
                }

                UpdateSelectedItem();
            }
            else if ( propertyName == nameof( SelectedItem ) )
            {
                // Keeps SelectedValue in step when the user picks from the native list, so two-way
                // bindings see the chosen item's value.
                SelectedValue = SelectedItem?.Value;
            }
            else if ( propertyName == nameof( SelectedIndex ) )
            {
                UpdateSelectedItem();
            }
        }

        private void InsertBlankItem()
        {
            // The same blank item is reused while it stays at index 0, so repeated calls from
            // OnParentSet and ItemsSource changes never stack several blank rows.
            if ( Items.Count > 0 && Items[0] == _blankItem )
            {
                return;
            }

            // Inserting into the source raises CollectionChanged, which re-runs UpdateSelectedItem
            // when attached.
            _blankItem = new PickerItem( string.Empty );
            if ( ItemsSource is ObservableCollection<PickerItem> source )
            {
                source.Insert( 0, _blankItem );
            }
            else if ( !Items.IsReadOnly )
            {
                Items.Insert( 0, _blankItem );
            }
        }

        /// <summary>
        /// Gets the validator delegate.
        /// </summary>
        /// <returns></returns>
        protected virtual InlineValidator<Picker> GetValidator()
        {
            var validator = new InlineValidator<Picker>();

            if ( IsRequired )
            {
                // Only registered when IsRequired is true at validation time, since GetValidator
                // builds a new validator on each call; the blank item's empty value fails
                // NotEmpty.
                validator.RuleFor( p => p.SelectedValue )
                    .NotEmpty()
                    .WithMessage( $"{Label} is required." );
            }

            return validator;
        }

        /// <summary>
        /// Sets the selection manually.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public virtual void SetSelection( string value )
        {
            if ( Items.Count > 0 )
            {
                // An unknown value falls back to the first item, which is the blank item when one
                // was inserted; the match is case-sensitive, unlike UpdateSelectedItem.
                SelectedItem = Items.Where( i => i.Value == value )
                    .FirstOrDefault() ?? Items[0];
            }
        }

        /// <summary>
        /// Sets the selection manually.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public virtual void SetSelection( int? value )
        {
            if ( Items.Count > 0 )
            {
                if ( value != null )
                {
                    // Compared as text against the stored values, so 42 matches only an item whose
                    // Value is exactly "42".
                    SelectedItem = Items.Where( i => i.Value == value.ToString() )
                        .FirstOrDefault() ?? Items[0];
                }
                else
                {
                    SelectedItem = Items[0];
                }
            }
        }

        /// <summary>
        /// Sets the selection manually.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public virtual void SetSelection( Guid? value )
        {
            if ( Items.Count > 0 )
            {
                if ( value != null )
                {
                    // Guid.ToString gives the lowercase hyphenated form; a value stored in
                    // uppercase or braces will not match here and falls back to the first item.
                    SelectedItem = Items.Where( i => i.Value == value.ToString() )
                        .FirstOrDefault() ?? Items[0];
                }
                else
                {
                    SelectedItem = Items[0];
                }
            }
        }

        /// <summary>
        /// Updates the selected item if there's a selected value (this differs from Xamarin picker since we need to adapt to Lava and relationships).
        /// </summary>
        protected virtual void UpdateSelectedItem()
        {
            // Matching ignores case, so a value "ABC" selects an item whose value is "abc". A null
            // SelectedValue only matches an item whose value lowercases to null.
            var lowerValue = SelectedValue?.ToLower();

            // An item with a null Value (a blank item) matches a null SelectedValue.
            var item = Items?.FirstOrDefault( i => i.Value?.ToLower() == lowerValue );

            // Without a blank row, a missing or unmatched value selects the first real item so the
            // picker never shows an empty selection; with a blank row, no match leaves the
            // selection empty.
            if ( item == null && Items != null && Items.Count > 0 && !ShowBlankItem )
            {
                item = Items[0];
            }

            // The blank item maps to no native selection so the Title placeholder is shown;
            // SelectedValue still holds its value.
            if ( ShowBlankItem && item == _blankItem )
            {
                base.SelectedItem = null;
            }
            else
            {
                base.SelectedItem = item;
            }
        }

        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this field and returns a result describing the outcome.
        /// </summary>
        /// <returns></returns>
        public ValidationResult Validate()
        {
            var result = GetValidator().Validate( this );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Asynchronously validates this field and raises <see cref="ValidationUpdated"/> on completion.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object representing the validation result.</returns>
        /// <inheritdoc cref="IRockValidation.ValidateAsync(CancellationToken)"/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var result = await GetValidator().ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Rebuilds the item list and restores the selected item since the picker forgets the current SelectedItem when the item list changes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Items_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            // Only a source of non-PickerItem objects needs rewrapping; a PickerItem list is
            // already Items itself.
            if ( Items != ItemsSource )
            {
                this.Items = new List<PickerItem>( ItemsSource.Cast<object>().Select( a => new PickerItem( a.ToString() ) ).ToList() );
            }

            if ( Parent != null )
            {
                UpdateSelectedItem();
            }
        }

        /// <inheritdoc />
        public void UpdatePlaceholder( string placeholder )
        {
            // The placeholder is the native Title, which shows only while nothing is selected.
            Title = placeholder;
        }
    }


    /// <summary>
    /// Text defaults to Value when only one string is given, so the shown label and the submitted
    /// value are the same.
    /// </summary>
    public class PickerItem
    {
        public string Value { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Returns a string appropriate to diplay as the picker text.
        /// </summary>
        public string PickerText => Text == null || Text == string.Empty ? " " : Text;

        public PickerItem() : this( string.Empty, string.Empty ) { }

        public PickerItem( string text ) : this( text, text ) { }

        public PickerItem( string text, string value )
        {
            Value = value;

            Text = text;
        }
    }
}

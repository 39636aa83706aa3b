using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls;

using IxroVo.Cms;
using IxroVo.Filters;

using Picker = IxroVo.Cms.Picker;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A layout view that automatically builds a series of filter controls
    /// and generates a dynamic filter based off their values.
    /// </summary>
    public class FilterView : ContentView
    {
        /// <summary>
        /// Identifies the <see cref="FilterOptionsProperty"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FilterOptionsProperty = BindableProperty.Create( nameof( FilterOptions ),
            typeof( ICollection<FilterOption> ), typeof( FilterView ), default );

        /// <summary>
        /// Gets or sets the filter options that describe the filters.
        /// </summary>
        /// <value>
        /// The filter options that describe the filters.
        /// </value>
        public ICollection<FilterOption> FilterOptions
        {
            get => ( ICollection<FilterOption> ) GetValue( FilterOptionsProperty );
            set => SetValue( FilterOptionsProperty, value );
        }

        /// <summary>
        /// Gets the filter that represents all the current input in the layout.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public IFilter Filter { get; set; } = new TrueFilter();

        /// <summary>
        /// Called when the <see cref="ContentView.Parent"/> property is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Build the controls only the first time a parent arrives, so re-parenting keeps the
            // existing fields and their input.
            if ( Parent != null && Content == null )
            {
                SetupView();
            }
        }

        /// <summary>
        /// Occurs when a property value has changed. This is a protected virtual method.
        /// </summary>
        /// <param name="propertyName">The property that was changed.</param>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // A new FilterOptions collection replaces every field, so any input typed into the old
            // fields is dropped.
            if ( Parent != null && propertyName == nameof( FilterOptions ) )
            {
                SetupView();
            }
        }

        /// <summary>
        /// Sets up the view based on the filter options.
        /// </summary>
        protected virtual void SetupView()
        {
            // The layout is assigned to Content before the null check, so a null FilterOptions
            // still leaves an empty layout in place and never a stale one.
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            }.AddCssClass( "spacing-24" );

            Content = layout;

            if ( FilterOptions == null )
            {
                return;
            }

            // Each option gets its own FieldContainer holding a single field, in the same order as
            // FilterOptions. RebuildFilter relies on that one-to-one order to pair them by index.
            foreach ( var filterOption in FilterOptions )
            {
                var field = GetFieldForFilterOption( filterOption );
                var fieldContainer = new FieldContainer();
                fieldContainer.Fields.Add( field );
                layout.Children.Add( fieldContainer );
            }
        }

        /// <summary>
        /// Gets the field control to represent the filter option.
        /// </summary>
        /// <param name="filterOption">The filter option.</param>
        /// <returns>A rock field.</returns>
        protected virtual IRockField GetFieldForFilterOption( FilterOption filterOption )
        {
            switch ( filterOption.FilterType )
            {
                case FilterType.Text:
                    var text = new TextBox
                    {
                        Label = filterOption.Name,
                        Text = GetCurrentFilterValue( filterOption.Property )
                    };
                    text.TextChanged += ( sender, args ) => RebuildFilter();
                    return text;

                case FilterType.MultiSelect:
                    var switchList = new SwitchList
                    {
                        Label = filterOption.Name,
                        Options = filterOption.Values.ToList(),
                        SelectedValueText = GetCurrentFilterValue( filterOption.Property )
                    };
                    switchList.PropertyChanged += ( sender, args ) =>
                    {
                        if ( args.PropertyName == nameof( SwitchList.SelectedValues ) )
                        {
                            RebuildFilter();
                        }
                    };
                    return switchList;

                case FilterType.SingleSelect:
                    var picker = new Picker
                    {
                        Label = filterOption.Name
                    };
                    // The first item carries an empty value, so choosing it yields an empty
                    // TextFilter value, whose matching then depends on MatchOnEmptyValue.
                    picker.Items.Add( new PickerItem( filterOption.BlankOptionText, string.Empty ) );
                    foreach ( var parameter in filterOption.Values )
                    {
                        // Values are compared as strings, so the stored filter value must match
                        // parameter.Value.ToString() for the current selection to be restored.
                        picker.Items.Add( new PickerItem( parameter.Name, parameter.Value.ToString() ) );
                    }
                    picker.SelectedValue = GetCurrentFilterValue( filterOption.Property );
                    picker.PropertyChanged += ( sender, args ) =>
                    {
                        if ( args.PropertyName == nameof( Picker.SelectedValue ) )
                        {
                            RebuildFilter();
                        }
                    };
                    return picker;

                default:
                    // Any FilterType not handled here stops view setup; a new type must be added
                    // both here and in GetFilterForFieldFilterOption.
                    throw new ArgumentOutOfRangeException( nameof( filterOption ), "Invalid FilterType specified." );
            }
        }

        /// <summary>
        /// Gets the <see cref="IFilter"/> that represents the input of the field.
        /// </summary>
        /// <param name="field">The field that contains information to create the filter.</param>
        /// <param name="filterOption">The definition that describes what created the field.</param>
        /// <returns>The filter that represents the input of the field.</returns>
        protected virtual IFilter GetFilterForFieldFilterOption( IRockField field, FilterOption filterOption )
        {
            switch ( filterOption.FilterType )
            {
                case FilterType.Text:
                    // The cast holds only because GetFieldForFilterOption created this field type
                    // for the same FilterType; overriding one method without the other throws
                    // InvalidCastException.
                    var text = ( TextBox ) field;
                    return new TextFilter( filterOption.Property, text.Text, filterOption.MatchOnEmptyValue );

                case FilterType.MultiSelect:
                    var multiSelect = ( SwitchList ) field;
                    return new MultiValueFilter( filterOption.Property, multiSelect.SelectedValueText,
                        filterOption.MatchOnEmptyValue );

                case FilterType.SingleSelect:
                    // A single selection is filtered as plain text, the same way as a text field.
                    var singleSelect = ( Picker ) field;
                    return new TextFilter( filterOption.Property, singleSelect.SelectedValue,
                        filterOption.MatchOnEmptyValue );

                default:
                    throw new ArgumentOutOfRangeException( nameof( filterOption ), "Invalid FilterType specified." );
            }
        }

        /// <summary>
        /// Builds a new <see cref="IFilter"/> based on the input of the fields.
        /// </summary>
        protected virtual void RebuildFilter()
        {
            var fieldFilters = new List<IFilter>();
            var layout = ( StackLayout ) Content;

            // Index i picks both the option and layout child i, so the layout must contain exactly
            // one FieldContainer per option in the same order; extra children are ignored and
            // fewer throw.
            for ( int i = 0; i < FilterOptions.Count; i++ )
            {
                var filterOption = FilterOptions.ElementAt( i );
                var field = ( ( FieldContainer ) layout.Children[i] ).Fields[0];

                fieldFilters.Add( GetFilterForFieldFilterOption( field, filterOption ) );
            }

            // No options means nothing is filtered out, so an always-true filter is used.
            if ( fieldFilters.Count == 0 )
            {
                Filter = new TrueFilter();
            }
            else if ( fieldFilters.Count == 1 )
            {
                // A single filter is used directly rather than wrapped in an All compound with one
                // member.
                Filter = fieldFilters[0];
            }
            else
            {
                // Every field must match: for example a text field and a multi-select both have to
                // pass.
                Filter = new CompoundFilter( CompoundFilterType.All, fieldFilters );
            }
        }

        /// <summary>
        /// Gets the current filter value for the specified property.
        /// </summary>
        /// <param name="property">The name of the property on the <see cref="IFilter"/>.</param>
        /// <returns>A string that represents the value on the filter.</returns>
        protected virtual string GetCurrentFilterValue( string property )
        {
            if ( Filter == null )
            {
                return string.Empty;
            }

            // Only a top-level CompoundFilter is unwrapped; filters nested deeper are not searched
            // for the property.
            var filters = Filter is CompoundFilter compoundFilter ? compoundFilter.Filters : new[] { Filter };

            var propertyFilter = filters
                .Where( a => a is IPropertyFilter )
                .Cast<IPropertyFilter>()
                .FirstOrDefault( a => a.Property == property );

            // A property with no filter, or a null value, yields an empty string so fields start
            // blank.
            return propertyFilter?.Value ?? string.Empty;
        }
    }
}

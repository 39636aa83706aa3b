using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI.Effects;
using IxroVo.Utilities;
using GridItemsLayout = Microsoft.Maui.Controls.GridItemsLayout;
using ItemsView = Microsoft.Maui.Controls.ItemsView;

#nullable enable

namespace IxroVo.UI.Views.SmsConversation
{
    /// <summary>
    /// View that provides access to predefined chunks of text that can be inserted into an SMS conversation.
    /// </summary>
    internal class SnippetPickerView : ContentView
    {
        #region View Model

        private class InternalViewModel : ViewModelBindableObject
        {
            #region Properties

            /// <summary>
            /// Gets or sets the available items that will be shown in the list.
            /// </summary>
            /// <value>
            /// The available items.
            /// </value>
            public IList<ListItemViewModel> Items
            {
                get => ( IList<ListItemViewModel> ) GetValue( ItemsProperty );
                set => SetValue( ItemsProperty, value );
            }

            /// <summary>
            /// Gets the visible items that have been selected by the picker index selector.
            /// </summary>
            /// <value>
            /// The visible items.
            /// </value>
            public IList<ListItemViewModel>? VisibleItems
            {
                get => GetValue<IList<ListItemViewModel>?>();
                private set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the index of the selected type.
            /// </summary>
            /// <value>
            /// The index of the selected type.
            /// </value>
            public int SelectedTypeIndex
            {
                get => GetValue<int>();
                set
                {
                    SetValue( value );

                    // Setting the index always refilters, even when the value is unchanged, so the
                    // list stays in step with whatever segment the picker reports.
                    UpdateVisibleItems();
                }
            }

            #endregion

            #region Events

            /// <summary>
            /// Called when the items property has changed.
            /// </summary>
            /// <param name="bindable">The bindable instance.</param>
            /// <param name="oldValue">The old value.</param>
            /// <param name="newValue">The new value.</param>
            private static void ItemsPropertyChanged( BindableObject bindable, object oldValue, object newValue )
            {
                // The change callback is static, so it has to recover the instance before
                // refiltering. A new Items list therefore updates the visible subset without the
                // user touching the picker.
                if ( bindable is InternalViewModel viewModel )
                {
                    viewModel.UpdateVisibleItems();
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Updates the visible items based on the current data and filters.
            /// </summary>
            private void UpdateVisibleItems()
            {
                // Index 0 is the Shared segment, and any other index shows Personal snippets. This
                // matches the order of the options built in SetupContent, so reordering those
                // options needs this check changed too.
                if ( SelectedTypeIndex == 0 )
                {
                    // With no items bound, VisibleItems becomes null rather than an empty list,
                    // and the collection view then shows nothing.
                    VisibleItems = Items?
                        .Where( item => item.Category == SharedCategory )
                        .ToList();
                    return;
                }

                VisibleItems = Items?
                    .Where( item => item.Category == PersonalCategory )
                    .ToList();
            }

            #endregion

            #region Static Properties

            /// <summary>
            /// Identifies the <see cref="Items"/> bindable property.
            /// </summary>
            public static readonly BindableProperty ItemsProperty = BindableProperty.Create( nameof( Items ),
                typeof( IList<ListItemViewModel> ),
                typeof( InternalViewModel ),
                propertyChanged: ItemsPropertyChanged );

            #endregion
        }

        #endregion

        #region Bindable Binding Properties

        /// <summary>
        /// Identifies the <see cref="Command"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create( nameof( Command ),
            typeof( ICommand ),
            typeof( SnippetPickerView ) );

        /// <summary>
        /// Identifies the <see cref="CloseCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create( nameof( CloseCommand ),
            typeof( ICommand ),
            typeof( SnippetPickerView ) );

        /// <summary>
        /// Identifies the <see cref="CloseCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CloseCommandParameterProperty = BindableProperty.Create( nameof( CloseCommandParameter ),
            typeof( object ),
            typeof( SnippetPickerView ) );

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create( nameof( ItemsSource ),
            typeof( IList<ListItemViewModel> ),
            typeof( SnippetPickerView ) );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the command to execute when the user has selected the snippet.
        /// </summary>
        public ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>
        /// Gets or sets the command to execute when the view needs to be closed.
        /// </summary>
        public ICommand CloseCommand
        {
            get => ( ICommand ) GetValue( CloseCommandProperty );
            set => SetValue( CloseCommandProperty, value );
        }

        /// <summary>
        /// Gets or sets the close command parameter.
        /// </summary>
        public object CloseCommandParameter
        {
            get => GetValue( CloseCommandParameterProperty );
            set => SetValue( CloseCommandParameterProperty, value );
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        public IList<ListItemViewModel> ItemsSource
        {
            get => ( IList<ListItemViewModel> ) GetValue( ItemsSourceProperty );
            set => SetValue( ItemsSourceProperty, value );
        }

        /// <summary>
        /// The category for snippets that are available to all staff.
        /// </summary>
        public const string SharedCategory = "Shared";

        /// <summary>
        /// The category for snippets that are only shared to the current logged in staff member.
        /// </summary>
        public const string PersonalCategory = "Personal";

        #endregion

        #region Fields

        /// <summary>
        /// The internal view model that is used for all bindings.
        /// </summary>
        private readonly InternalViewModel _viewModel;

        /// <summary>
        /// The row definition that contains the snippet type segment picker.
        /// </summary>
        private RowDefinition _snippetTypeRowDefinition;

        /// <summary>
        /// The snippet type segment picker.
        /// </summary>
        private SegmentPicker _snippetType;

        #endregion

        #region Constructors

        public SnippetPickerView()
        {
            _viewModel = new InternalViewModel();
            // ItemsSource on the view is forwarded into the view model through this binding. That
            // way a new source reaches ItemsPropertyChanged and is filtered, instead of being
            // shown unfiltered.
            _viewModel.SetBinding( InternalViewModel.ItemsProperty, new Binding( nameof( ItemsSource ), source: this ) );

            // The view model must exist before SetupContent runs, because the picker and the list
            // bind to it with it as the source.
            SetupContent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets up the content.
        /// </summary>
        private void SetupContent()
        {
            var rootGrid = new Grid()
                .AddCssClass( "snippets-view bg-interface-softest" );

            rootGrid.RowSpacing = 12.0;
            rootGrid.ColumnSpacing = 0.0;
            rootGrid.Padding = new Thickness( 0, 12, 0, 0 );

            // Configure the header row.
            _snippetTypeRowDefinition = new RowDefinition { Height = GridLength.Auto };
            // The first row is sized to the picker and close icon, and the star row gives the list
            // all the remaining height.
            rootGrid.RowDefinitions.Add( _snippetTypeRowDefinition );
            rootGrid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );

            // Configure the columns.
            rootGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
            // This fixed column holds the close icon, and the picker fills the rest of the width.
            rootGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = 42.0 } );

            // Create the snippet type picker.
            _snippetType = new SegmentPicker
            {
                Options = new List<PickerItem>
                {
                    new PickerItem( SharedCategory, SharedCategory ),
                    new PickerItem( PersonalCategory, PersonalCategory )
                },
                Margin = new Thickness( 12, 0, 0, 0 )
            }
            .AddCssClass( "snippet-type" );
            // The picker's selected index is bound to the view model, which makes the filtering
            // depend on SelectedTypeIndex. The picker itself is never read directly.
            _snippetType.SetBinding( SegmentPicker.SelectedIndexProperty, new Binding( nameof( InternalViewModel.SelectedTypeIndex ), source: _viewModel ) );
            rootGrid.Add( _snippetType, 0, 0 );

            // Create the close button.
            var closeIcon = new Icon
            {
                IconClass = "times-circle",
                IconFamily = IconFamily.FontAwesomeRegular,
                FontSize = 22.0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness( 0, 0, 12, 0 )
            }
            .AddCssClass( "close-icon" );
            // The command and its parameter are bound from this view, so the host decides what
            // closing means.
            closeIcon.SetBinding( Cms.Icon.CommandProperty, new Binding( nameof( CloseCommand ), source: this ) );
            closeIcon.SetBinding( Cms.Icon.CommandParameterProperty, new Binding( nameof( CloseCommandParameter ), source: this ) );
            rootGrid.Add( closeIcon, 1, 0 );


            // Create the snippets carousel view.
            var snippetsCarouselView = new CollectionView
            {
                ItemsLayout = new GridItemsLayout( ItemsLayoutOrientation.Vertical )
                {
                    Span = 2,
                    HorizontalItemSpacing = 12.0
                },
                ItemTemplate = new IndexTemplateSelector
                {
                    OddItemTemplate = new DataTemplate( () => GetSnippetItemView( true ) ),
                    EvenItemTemplate = new DataTemplate( () => GetSnippetItemView( false ) )
                },
                SelectionMode = SelectionMode.None
            };
            // The list shows only the filtered subset, never ItemsSource directly.
            snippetsCarouselView.SetBinding( ItemsView.ItemsSourceProperty, new Binding( nameof( InternalViewModel.VisibleItems ), source: _viewModel ) );
            rootGrid.Add( snippetsCarouselView, 0, 1 );
            // The list spans both columns, so it runs under the close icon column as well.
            Grid.SetColumnSpan( snippetsCarouselView, 2 );

            Content = rootGrid;
        }

        /// <summary>
        /// Gets the snippet item view.
        /// </summary>
        /// <param name="isOdd">if set to <c>true</c> [is odd].</param>
        /// <returns>A <see cref="View"/> instance that represents the item view.</returns>
        private View GetSnippetItemView( bool isOdd )
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Every tile invokes the view's single Command. Its source is this view rather than
            // the item, because the tile's binding context is the snippet.
            tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( nameof( Command ), source: this ) );
            // "." passes the tapped item itself, a ListItemViewModel, as the command parameter.
            tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "." );

            var snippet = new ContentView
                {
                    Padding = new Thickness( 8.0, 12.0 )
                }
                .AddCssClass( "snippet bg-interface-softer" );
            SimpleRoundedCornerEffect.SetCornerRadius( snippet, 4.0 );
            snippet.GestureRecognizers.Add( tapGestureRecognizer );

            var titleLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                }
                .AddCssClass( "title body text-interface-strong" );
            // The title comes from the item's Text property and is clipped to one line so tiles in
            // a row keep the same height.
            titleLabel.SetBinding( Label.TextProperty, "Text" );

            snippet.Content = titleLabel;

            // In the two-column grid, odd items get a left pad of 12 and even items a right pad of
            // 12. All items get 12 below, which spaces the rows, since only horizontal spacing is
            // set on the layout.
            return new ContentView
            {
                Content = snippet,
                Padding = new Thickness( isOdd ? 12 : 0, 0, isOdd ? 0 : 12, 12 )
            };
        }

        #endregion
    }
}

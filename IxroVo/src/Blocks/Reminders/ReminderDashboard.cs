/*
 * Builds a mobile dashboard of reminders for the logged-in person. On load it calls the
 * "GetReminderDashboardData" block action, stores the returned filter options and reminder types
 * on the view model, and only then builds the views, because the cards and the type list read
 * those collections when they are created. The layout holds a grid of summary cards with counts, a
 * bound list of reminder types, and an "Add Reminder" row below them. Tapping a card or a type row
 * pushes the configured list page with query parameters, and tapping the add row pushes the
 * configured edit page; each tap is wired only when its page Guid is configured. The nested
 * FrameWithColorPairIcon works out an icon color from a base color and applies it again when dark
 * mode changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using CommunityToolkit.Maui.Markup;

using Rock.Common.Mobile.Blocks.Reminders;
using Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard;
using IxroVo.Cms;
using IxroVo.UI.Effects;
using IxroVo.ViewModels.Reminders;
using IxroVo.UI.Views;

using static CommunityToolkit.Maui.Markup.GridRowsColumns;
using static IxroVo.Utilities.ApplicationDetails;
using IxroVo.Utilities;
using Microsoft.Maui.Graphics.Platform;
using System.Runtime.CompilerServices;
using IxroVo.Enums;
using IxroVo.RestServices;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using Microsoft.Maui.Controls.Shapes;

namespace IxroVo.Blocks.Reminders
{
    /// <summary>
    /// Displays a block allowing the user to view their reminders.
    /// </summary>
    [BlockTypeGuid( "223F5122-C93A-44CD-BFB7-AF990A2B6B65" )]
    public class ReminderDashboard : BlockBase<Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard.Configuration, ReminderDashboardViewModel>
    {
        /// <summary>
        /// Entity type Guid that the add row sends as the "EntityTypeGuid" parameter when it opens
        /// the edit page.
        /// </summary>
        private static readonly Guid PersonAliasEntityTypeGuid = "90F5E87B-F0D5-4617-8AE9-EB57E673F36F".AsGuid();

        #region Constructor

        /// <summary>
        /// Creates a new instance of the ReminderDashboard block.
        /// </summary>
        public ReminderDashboard()
        {
            Effects.Add( new OnAttachedListenerEffect() );

            Expands = true;
        }

        #endregion

        #region Block Overrides

        /// <inheritdoc/>
        protected async override Task OnLoadAsync()
        {
            // Without a current person, nothing is fetched and no dashboard is built.
            if ( AppState.Current.CurrentPerson == null )
            {
                Content = new IxroVo.Cms.NotificationBox
                {
                    Text = "You must be logged in to see your reminder data."
                };
                // Returning here leaves the notice as the block's only content.
                return;
            }

            // The data must load before ConfigureContent runs, since the views read the view
            // model's collections once while they are built. If loading fails, UpdateDashboardData
            // shows a toast and the content is still built from whatever the view model already
            // holds.
            await UpdateDashboardData();

            ConfigureContent();
        }

        #endregion

        /// <summary>
        /// Configures the dashboard content.
        /// </summary>
        private void ConfigureContent()
        {
            // The first row keeps the default star height, so the dashboard fills the remaining
            // space. The auto-height second row sizes the add reminder row to its content.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition( GridLength.Auto ),
                }
            }
            .AddCssClass( "reminder-dashboard-layout" );

            grid.Add( GetReminderDashboardView(), row: 0 );
            grid.Add( GetAddReminderButtonView(), row: 1 );

            // Replacing Content swaps out any earlier content for the finished layout.
            Content = grid;
        }

        /// <summary>
        /// Handles when a reminder type has been selected.
        /// </summary>
        /// <param name="parameter"></param>
        private async Task ReminderTypeSelected( object parameter )
        {
            // Returns without navigating when no list page is configured or the parameter isn't a
            // ReminderTypeInfoBag.
            if ( !ViewModel.ConfigurationValues.ListPageGuid.HasValue )
            {
                return;
            }

            if ( parameter is not ReminderTypeInfoBag reminderTypeInfoBag )
            {
                return;
            }

            // Opens the list on this one reminder type, grouped by type, with completed reminders
            // included.
            var navigationParameters = new Dictionary<string, string>
            {
                ["ReminderTypeGuid"] = reminderTypeInfoBag.Guid.ToStringSafe(),
                ["GroupByType"] = true.ToString(),
                ["CompletionFilter"] = Rock.Common.Mobile.Blocks.Reminders.ReminderList.FilterBag.CompletionFilterValue.IncludeCompleted.ToString(),
            };

            // Pushes the list page onto the navigation stack of the page that hosts this block.
            await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.ListPageGuid.Value, NavigateMode.Push, navigationParameters, false );
        }

        /// <summary>
        /// Gets the add reminder button view.
        /// </summary>
        /// <returns>A view that shows the add reminder button.</returns>
        private View GetAddReminderButtonView()
        {
            // When no edit page is configured, the add row still shows but does nothing on tap.
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            }
            .AddCssClass( "spacing-8 add-reminder-layout" );

            // Add the on tapped layout if the edit page was configured.
            if ( ViewModel.ConfigurationValues.EditPageGuid.HasValue )
            {
                stackLayout.GestureRecognizers.Add( new TapGestureRecognizer
                {
                    Command = new Commands.AsyncCommand( async () =>
                    {
                        // Sends the person alias entity type Guid as the only page parameter.
                        await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.EditPageGuid.Value, NavigateMode.Push, new Dictionary<string, string>
                        {
                            ["EntityTypeGuid"] = PersonAliasEntityTypeGuid.ToStringSafe()
                        }, false );
                    } )
                } );
            }

            // Circle icon frame
            var iconFrameContent = new Icon
            {
                IconClass = "fa fa-plus",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            }
            .AddCssClass( "text-primary-soft subheadline" );

            // The large corner radius rounds the small frame behind the plus icon.
            var iconFrame = new StyledBorderView
            {
                Content = iconFrameContent,
                CornerRadius = new CornerRadius( 50 )
            }
            .AddCssClass( "add-reminder-icon-frame h-24 w-24 bg-primary-strong add-reminder-icon-frame" );

            // The label sits beside the icon frame in the horizontal stack.
            var iconFrameLabel = new Label
            {
                Text = "Add Reminder",
                VerticalTextAlignment = TextAlignment.Center,
            }
            .AddCssClass( "add-reminder-label text-primary subheadline bold text-primary-strong" );

            stackLayout.Add( iconFrame );
            stackLayout.Add( iconFrameLabel );

            return stackLayout;
        }

        /// <summary>
        /// Gets the filtered reminder cards view.
        /// </summary>
        /// <returns>A view that displays the filtered reminder cards.</returns>
        private View GetFilteredReminderCardView()
        {
            // Cards are laid out as responsive columns with span 6 at extra-small sizes and span 3
            // at large sizes.
            var responsiveLayout = new ResponsiveLayout();
            responsiveLayout.AddCssClass( "filter-card-layout gap-8 filter-cards" );

            // Adds one column per filter option. An empty collection gives an empty layout.
            foreach ( var bag in ViewModel.FilteredReminderOptionInfoBags )
            {
                // Initialize the responsive column.
                var column = new ResponsiveColumn
                {
                    ExtraSmall = 6,
                    Large = 3,

                    // Set the card to children.
                    Children =
                    {
                        GetFilteredReminderOptionCard( bag )
                    }
                };

                // Add the column to the layout.
                responsiveLayout.Children.Add( column );
            }

            // Returned as is and placed in the first row of the dashboard grid.
            return responsiveLayout;
        }

        /// <summary>
        /// Updates dashboard data.
        /// </summary>
        /// <returns></returns>
        private async Task UpdateDashboardData()
        {
            // The block action returns a bag with both the reminder types and the filtered
            // options.
            var result = await InvokeBlockActionAsync<ReminderDashboardInfoBag>( "GetReminderDashboardData" );

            // A failed call, or a successful one with no data, leaves the view model as it was.
            if ( !result.IsSuccess || result.Data is null )
            {
                await ToastHelper.ShowToastAsync( "An error occurred while loading your reminder data." );
                return;
            }

            // GetReminderDashboardView and GetFilteredReminderCardView read these two assignments
            // later.
            ViewModel.ReminderTypes = result.Data.ReminderTypeInfoBags;
            ViewModel.FilteredReminderOptionInfoBags = result.Data.FilteredReminderOptionBags;
        }

        /// <summary>
        /// Gets the reminder dashboard view.
        /// </summary>
        /// <returns>A view that displays the filtered reminders, reminder types, and add reminder button.</returns>
        private View GetReminderDashboardView()
        {
            // Despite its name, this is a three-row grid holding the summary cards, the "Reminder
            // Types" header and the bordered type list.
            var stackLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                }
            }
            .AddCssClass( "gap-row-8" );

            // The summary cards come first, above the header.
            stackLayout.Add( GetFilteredReminderCardView(), row: 0 );
            stackLayout.Add( new Label
            {
                Text = "Reminder Types"
            }.AddCssClass( "h3 reminder-types-header title2 bold text-interface-stronger" ), row: 1 );

            // The vertical stack creates one templated row for each reminder type.
            var reminderTypeItemLayout = new VerticalStackLayout().AddCssClass( "reminder-type-items reminder-types block-panel" );

            // The template is chosen by the item's position. First and middle items get a divider
            // below them; the last item and a single lone item do not. With three reminder types,
            // for example, rows one and two get dividers and row three does not.
            var indexTemplateSelector = new IndexTemplateSelector
            {
                FirstItemTemplate = new DataTemplate( () => GetResultItemTemplate( false ) ),
                ItemTemplate = new DataTemplate( () => GetResultItemTemplate( false ) ),
                LastItemTemplate = new DataTemplate( () => GetResultItemTemplate( true ) ),
                SingleItemTemplate = new DataTemplate( () => GetResultItemTemplate( true ) )
            };

            // The items source is taken from ReminderTypes at this point, which is why the data
            // must be loaded before the content is built.
            BindableLayout.SetItemsSource( reminderTypeItemLayout, ViewModel.ReminderTypes );
            BindableLayout.SetItemTemplateSelector( reminderTypeItemLayout, indexTemplateSelector );
            // This view is shown instead of rows when ReminderTypes has no items.
            BindableLayout.SetEmptyView( reminderTypeItemLayout, GetReminderTypeEmptyView() );

            // The list is wrapped in a card-styled border.
            var reminderTypesFrame = new StyledBorderView
            {
                Content = reminderTypeItemLayout
            }
            .AddCssClass( "reminder-types-frame" )
            .StyleDefaultCard( false );

            stackLayout.Add( reminderTypesFrame, row: 2 );

            return stackLayout;
        }

        /// <summary>
        /// Gets the empty view shown for the reminder types.
        /// </summary>
        /// <returns></returns>
        private View GetReminderTypeEmptyView()
        {
            // Plain label used as the empty view for the type list.
            return new Label { Text = "You have no configured Reminder Types." }.AddCssClass( "body bold text-interface-stronger p-16" );
        }

        /// <summary>
        /// Gets the filtered reminder option card.
        /// </summary>
        /// <returns>A view that displays the filtered reminder option and option button.</returns>
        private View GetFilteredReminderOptionCard( FilteredReminderOptionBag bag )
        {
            // The whole card border takes the tap, and navigation is wired only when a list page
            // is configured.
            var grid = new StyledBorderView().StyleDefaultCard( false ).AddCssClass( "filtered-reminder-card" );

            // Wire up navigation.
            if ( ViewModel.ConfigurationValues.ListPageGuid.HasValue )
            {
                grid.GestureRecognizers.Add( new TapGestureRecognizer
                {
                    Command = new AsyncCommand( async () =>
                    {
                        // Builds on the parameters the server supplied for this option.
                        var parameters = bag.Parameters;

                        // Adds the option name as the collection header and turns on grouping by
                        // type.
                        parameters.AddOrIgnore( "CollectionHeader", bag.Name );
                        parameters.AddOrIgnore( "GroupByType", true.ToString() );

                        // The option named "Completed" replaces the grouping value with false.
                        if ( bag.Name == "Completed" )
                        {
                            parameters.AddOrReplace( "GroupByType", false.ToString() );
                        }

                        // Pushes the list page with the assembled parameters.
                        await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.ListPageGuid.Value, NavigateMode.Push, parameters, false );
                    } ),
                } );
            }

            // Turns the option's style class into a color name that is used in the icon's text and
            // background utility classes.
            var colorName = GetColorUtilityClassFromStyle( bag.CssClass );

            // Initialize the grid.
            var itemGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Star ),
                    new RowDefinition( GridLength.Auto ),
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // The auto-width first column holds the icon and the name; the star column
                        // takes the rest for the count.
                        Width = GridLength.Auto
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    },
                }
            }
            .AddCssClass( "reminder-card-layout icon-and-filter-type gap-row-4" );

            // The inner grid becomes the content of the tappable card border.
            grid.Content = itemGrid;

            // Wrap in a FrameWithColorPairIcon to set the correct Color Pairs
            var frameWrappedIcon = new FrameWithColorPairIcon( new Icon
            {
                IconClass = bag.IconClass,
                VerticalOptions = LayoutOptions.Center,
                IconFamily = IconFamily.FontAwesomeSolid,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 22
            }.AddCssClass( $"filter-card-icon text-{colorName}-strong" ) )
            {
                HorizontalOptions = LayoutOptions.Start
            };

            // A bag with CssClass "reminders-due", for example, gets "reminders-due
            // bg-danger-soft" on the frame and "text-danger-strong" on its icon.
            var frame = frameWrappedIcon
                .AddCssClass( $"icon-frame {bag.CssClass} bg-{colorName}-soft h-48 w-48" );

            // In legacy style mode, the frame can take its base color from its own background, so
            // the color pairing follows the background class.
            if ( UseLegacyStyleMode() )
            {
                // Both flags follow the block's EnableColorPairCalculation setting.
                frame.UseBackgroundAsBaseColor = ViewModel.ConfigurationValues.EnableColorPairCalculation;
                frame.EnableColorMatching = ViewModel.ConfigurationValues.EnableColorPairCalculation;
            }

            // Add frame.
            itemGrid.Add( frame, 0, 0 );

            // Add title.
            var label = new Label
            {
                Text = bag.Name,
                HorizontalTextAlignment = TextAlignment.Start,
            }
            .AddCssClass( "title filter-type-label body bold text-interface-strong" );

            // This Add overload takes the column before the row, so the name goes in column 0, row
            // 1, under the icon.
            itemGrid.Add( label, 0, 1 );

            // Add count.
            var largeLabel = new Label
            {
                Text = bag.TotalReminderCount.ToStringSafe(),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
            }
            .AddCssClass( "h2 title1 bold text-interface-stronger" );

            // Column 1, row 0: the total count sits at the right, level with the icon.
            itemGrid.Add( largeLabel, 1, 0 );

            return grid;
        }

        /// <summary>
        /// Gets the color utility class from the given style.
        /// </summary>
        /// <param name="styleClass"></param>
        /// <returns></returns>
        private string GetColorUtilityClassFromStyle( string styleClass )
        {
            // Known style classes map to color names; "reminders-completed", for example, gives
            // "success".
            if ( styleClass == "reminders-due" )
            {
                return "danger";
            }
            else if ( styleClass == "reminders-future" )
            {
                return "info";
            }
            else if ( styleClass == "reminders-all" )
            {
                return "interface";
            }
            else if ( styleClass == "reminders-completed" )
            {
                return "success";
            }

            // Any other value, null included, gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Through Rows.Define these values act as row indices: Title is 0, Subtitle 1 and Divider
        /// 2.
        /// </summary>
        private enum ReminderTypeRows
        {
            Title,
            Subtitle,
            Divider
        }
        /// <summary>
        /// Used as column indices: Avatar is 0, Content 1 and Chevron 2.
        /// </summary>
        private enum ReminderTypeColumns
        {
            Avatar,
            Content,
            Chevron
        }

        /// <summary>
        /// Gets the template for the search result row item.
        /// </summary>
        /// <returns></returns>
        private View GetResultItemTemplate( bool isLast )
        {
            // The template selector builds one of these for each item, and its BindingContext is
            // that row's ReminderTypeInfoBag.
            var resultItem = new Grid
            {
                RowDefinitions = Rows.Define(
                        ( ReminderTypeRows.Title, GridLength.Auto ),
                        ( ReminderTypeRows.Subtitle, GridLength.Auto ),
                        ( ReminderTypeRows.Divider, GridLength.Auto )
                    ),
                ColumnDefinitions = Columns.Define(
                        ( ReminderTypeColumns.Avatar, GridLength.Auto ),
                        ( ReminderTypeColumns.Content, GridLength.Star ),
                        ( ReminderTypeColumns.Chevron, GridLength.Auto )
                    ),
            }.AddCssClass( "reminder-type-item result-item-view gap-column-8" );

            // In legacy style mode the 8-unit column spacing is also set directly, not only
            // through the gap-column-8 class.
            if ( UseLegacyStyleMode() )
            {
                resultItem.ColumnSpacing = 8;
            }

            resultItem.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = new AsyncCommand( async () =>
                {
                    // At tap time the handler checks the list page again and reads the bound bag
                    // before handing it to ReminderTypeSelected.
                    if ( !ViewModel.ConfigurationValues.ListPageGuid.HasValue )
                    {
                        return;
                    }

                    if ( resultItem.BindingContext is not ReminderTypeInfoBag reminderTypeInfoBag )
                    {
                        return;
                    }

                    await ReminderTypeSelected( reminderTypeInfoBag );
                } )
            } );

            // The icon frame sits in the avatar column and spans the title and subtitle rows.
            var frame = GetReminderTypeIcon();

            // With color pair calculation on, HighlightColor becomes the frame's BaseColor and a
            // matching icon color is computed; otherwise it is used directly as the background
            // color. A blank HighlightColor falls back to the palette's "app-primary" entry, or
            // "#007bff" when that entry is missing, converted to hex.
            if ( ViewModel.ConfigurationValues.EnableColorPairCalculation )
            {
                frame.EnableColorMatching = true;
                // EnableColorMatching is set before the binding, so the BaseColor change that
                // comes with the binding context computes colors instead of returning early.
                frame.SetBinding( FrameWithColorPairIcon.BaseColorProperty, new Binding( nameof( ReminderTypeInfoBag.HighlightColor ), converter: new CustomValueConverter<string, string>( s => s.IsNotNullOrWhiteSpace() ? s : AppState.Current.ColorPalette.GetValueOrDefault( "app-primary", "#007bff" ).AsColorOrDefault( "" )?.ToHex() ) ) );
            }
            else
            {
                frame.SetBinding( VisualElement.BackgroundColorProperty, new Binding( nameof( ReminderTypeInfoBag.HighlightColor ), converter: new CustomValueConverter<string, string>( s => s.IsNotNullOrWhiteSpace() ? s : AppState.Current.ColorPalette.GetValueOrDefault( "app-primary", "#007bff" ).AsColorOrDefault( "" )?.ToHex() ) ) );
            }

            // The frame already carries its row, column and span, so it is added without further
            // placement.
            resultItem.Add( frame );

            // Main content.
            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            }
            .Row( ReminderTypeRows.Title )
            .Column( ReminderTypeColumns.Content )
            .AddCssClass( "title reminder-type-name body bold text-interface-stronger" );

            // Both labels bind to bag properties by name: Name here and EntityTypeName below.
            titleLabel.SetBinding( Label.TextProperty, "Name" );
            resultItem.Add( titleLabel );

            var subtitleLabel = new Label().Row( ReminderTypeRows.Subtitle ).Column( ReminderTypeColumns.Content ).AddCssClass( "text-sm text-gray-600 reminder-type-entity-name footnote text-interface-strong" );
            subtitleLabel.SetBinding( Label.TextProperty, "EntityTypeName" );
            resultItem.Add( subtitleLabel );

            // Count label and more (chevron) icon.
            var labelAndIconLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            }
            .Row( ReminderTypeRows.Title )
            .RowSpan( 2 )
            .Column( ReminderTypeColumns.Chevron )
            .AddCssClass( "reminder-type-count-label-and-icon-layout spacing-8" );

            var countLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineHeight = 1.0f
            }
            .AddCssClass( "count-label text-gray-400 callout text-interface-medium" );

            // Shows TotalReminderCount through a plain "{0}" format.
            countLabel.SetBinding( Label.TextProperty, new Binding( nameof( ReminderTypeInfoBag.TotalReminderCount ), stringFormat: "{0}" ) );
            labelAndIconLayout.Add( countLabel );
            var moreLabel = new Icon
            {
                IconClass = "fa fa-chevron-right",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineHeight = 1.0f
            }
            .AddCssClass( "more-icon text-gray-400 callout text-interface-medium" );

            labelAndIconLayout.Add( moreLabel );
            // The count and chevron stack goes in the chevron column and spans the title and
            // subtitle rows.
            resultItem.Add( labelAndIconLayout );

            // Only items that aren't last get a divider.
            if ( !isLast )
            {
                // The divider spans all three columns in the divider row.
                var divider = new Divider().Row( ReminderTypeRows.Divider ).ColumnSpan( resultItem.ColumnDefinitions.Count ).AddCssClass( "my-8" );
                resultItem.Add( divider );
            }

            // Each row is wrapped in its own border with the "reminder-type-frame" class.
            return new IxroVo.Cms.StyledBorder
            {
                Content = resultItem,
            }
            .AddCssClass( "reminder-type-frame" );
        }

        /// <summary>
        /// Gets the reminder type icon.
        /// </summary>
        /// <returns></returns>
        private FrameWithColorPairIcon GetReminderTypeIcon()
        {
            // Every reminder type uses the same list icon; only its colors change with the bound
            // HighlightColor.
            var icon = new Icon
            {
                IconClass = "fa fa-list",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 18
            }
            .AddCssClass( "reminder-icon" );

            var frame = new FrameWithColorPairIcon( icon )
            {
            }
            .Row( ReminderTypeRows.Title )
            .AddCssClass( "reminder-icon-frame h-48 w-48" )
            .Column( ReminderTypeColumns.Avatar )
            .RowSpan( 2 );

            // The caller decides whether color matching or a direct background binding applies.
            return frame;
        }

        /// <summary>
        /// A frame that wraps an icon and sets the foreground color to the "strong" color of the background color.
        /// </summary>
        private class FrameWithColorPairIcon : StyledBorderView
        {
            /// <summary>
            /// Gets or sets the icon that is displayed on the frame.
            /// </summary>
            /// <value>The icon.</value>
            private Icon Icon { get; }

            /// <summary>
            /// Gets or sets a value indicating whether [enable color matching].
            /// </summary>
            /// <value><c>true</c> if [enable color matching]; otherwise, <c>false</c>.</value>
            public bool EnableColorMatching { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [use background as base color].
            /// </summary>
            /// <value><c>true</c> if [use background as base color]; otherwise, <c>false</c>.</value>
            public bool UseBackgroundAsBaseColor { get; set; }

            /// <summary>
            /// Gets or sets a value indicating the Base Color to build the Color Pair.
            /// </summary>
            /// <value>
            /// The color of the base.
            /// </value>
            public string BaseColor
            {
                // Backed by BaseColorProperty, so it can be the target of a binding, as in
                // GetResultItemTemplate.
                get { return ( string ) GetValue( BaseColorProperty ); }
                set { SetValue( BaseColorProperty, value ); }
            }

            /// <summary>
            /// Gets or sets a value indicating the Base Color to build the Color Pair.
            /// </summary>
            /// <value>
            /// The base color.
            /// </value>
            public static BindableProperty BaseColorProperty =
                BindableProperty.Create( nameof( BaseColor ),
                    typeof( string ),
                    typeof( FrameWithColorPairIcon ),
                    default( string ),
                    propertyChanged: BaseColorPropertyChanged );

            /// <summary>
            /// Handles a change to the BaseColor Property
            /// </summary>
            /// <param name="bindable">The bindable.</param>
            /// <param name="oldValue">The old value.</param>
            /// <param name="newValue">The new value.</param>
            private static void BaseColorPropertyChanged( object bindable, object oldValue, object newValue )
            {
                // Every BaseColor change, including one that comes from a binding, computes the
                // colors again.
                var ctrl = ( FrameWithColorPairIcon ) bindable;

                ctrl.SetColors();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="FrameWithColorPairIcon" /> class.
            /// </summary>
            /// <param name="icon">The icon.</param>
            public FrameWithColorPairIcon( Icon icon )
            {
                // The icon is kept so SetColors can change its text color later.
                Icon = icon;

                Content = Icon;

                // Object initializers run after the constructor, so EnableColorMatching is still
                // false here and this call returns at once. Colors take effect through later
                // BaseColor or dark mode changes.
                SetColors();
            }

            /// <summary>
            /// When the <see cref="FrameWithColorPairIcon" /> handler is changed
            /// </summary>
            protected override void OnHandlerChanged()
            {
                base.OnHandlerChanged();

                // Subscribes while a platform handler is attached and unsubscribes when it is
                // removed, so a detached frame stops reacting to dark mode changes.
                if ( Handler != null )
                {
                    PlatformUtils.Current.DarkModeChanged += Current_DarkModeChanged;
                }
                else
                {
                    PlatformUtils.Current.DarkModeChanged -= Current_DarkModeChanged;
                }
            }

            /// <summary>
            /// Handles the DarkModeChanged event of the Current control.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            private void Current_DarkModeChanged( object sender, EventArgs e )
            {
                // Computes and applies the colors again after a dark mode change.
                SetColors();
            }

            /// <summary>
            /// Sets the colors.
            /// </summary>
            private void SetColors()
            {
                // Nothing is computed unless matching is enabled and a base color is set.
                if ( !EnableColorMatching )
                {
                    return;
                }

                if ( BaseColor.IsNullOrWhiteSpace() )
                {
                    return;
                }

                // Calculate Colors
                var colors = RockColor.CalculateColorPair(
                    new RockColor( BaseColor ), ColorScheme.Light );

                // The pair is computed for the light scheme. Its foreground becomes the icon's
                // text color and its background the candidate frame background.
                var icon = colors.ForegroundColor.Hex.AsColorOrDefault( "" );
                var backgroundColor = colors.BackgroundColor.Hex.AsColorOrDefault( "" );

                // Check to see if colors need to be changed.
                if ( BackgroundColor == backgroundColor
                    && Icon.BackgroundColor == backgroundColor
                    && Icon.TextColor == icon )
                {
                    // Nothing is reassigned when the frame background, the icon background and the
                    // icon text already hold the computed colors.
                    return;
                }

                // Apply Colors.
                Icon.TextColor = icon;

                // The computed background is applied only while no background is set. A background
                // from a CSS class or a binding is kept, and only the icon color changes.
                if ( BackgroundColor.IsDefault() )
                {
                    BackgroundColor = backgroundColor;
                }
            }

            /// <summary>
            /// When a property changes on the frame
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
            {
                base.OnPropertyChanged( propertyName );

                // Handle a background color change
                if ( propertyName == "BackgroundColor" )
                {
                    // When the frame takes its base color from its background and none was given,
                    // the background's hex becomes BaseColor, and BaseColorPropertyChanged then
                    // runs SetColors. A default background is ignored.
                    if ( UseBackgroundAsBaseColor && BaseColor.IsNullOrWhiteSpace() )
                    {
                        if ( BackgroundColor.IsDefault() )
                        {
                            return;
                        }

                        BaseColor = BackgroundColor.ToHex();
                    }
                }
                // Handle Shape Change When Size changes
                else if ( propertyName == "Width" || propertyName == "Height" )
                {
                    // The larger side sets the corner radius so the frame stays round: a 48 by 48
                    // frame gets a radius of 24, and a 60 by 40 frame gets 30.
                    var diameter = Width > Height ? Width : Height;

                    StrokeShape = new RoundRectangle
                    {
                        CornerRadius = new CornerRadius( diameter / 2 )
                    };
                }
            }
        }
    }
}

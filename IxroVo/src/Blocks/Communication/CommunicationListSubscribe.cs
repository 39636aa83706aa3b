using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Communication.CommunicationListSubscribe;
using Rock.Common.Mobile.Blocks.Content;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.UI.Views;
using IxroVo.Utilities;

using CheckBox = IxroVo.Cms.CheckBox;
using CommunicationType = Rock.Common.Mobile.Enums.CommunicationType;
using Configuration = Rock.Common.Mobile.Blocks.Communication.CommunicationListSubscribe.Configuration;

namespace IxroVo.Blocks.Communication
{
    /// <summary>
    /// Displays a list of communication lists to the user to subscribe to.
    /// </summary>
    [BlockTypeGuid( "D0C51784-71ED-46F3-86AB-972148B78BE8" )]
    public class CommunicationListSubscribe : ContentBase<Configuration, CallbackResponse>
    {
        /// <summary>
        /// Holds the rows' data; Subscriptions stays null until a successful fetch fills it.
        /// </summary>
        private InternalViewModel _viewModel = new InternalViewModel();

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // Newer servers provide the block actions this block relies on; older ones get the
            // base class's default loading instead.
            if ( AppState.Current.RockServerVersion >= new System.Version( 1, 14, 0, 10 ) )
            {
                // Must run before ConfigureContent, because Subscriptions is a plain property
                // without change notification and is read once when the items source is set.
                await GetCommunicationListData();

                ConfigureContent();
            }
            else
            {
                await base.OnLoadAsync();
            }
        }

        /// <summary>
        /// Configures the content with available data.
        /// </summary>
        private void ConfigureContent()
        {
            // Acts as a bindable layout, so one row view is created for each subscription item.
            var subscriptions = new StackLayout()
                .AddCssClass( "communication-list-subscribe container" );

            // Read once here and captured by the template lambdas, so every row shares the same
            // settings.
            var showMediumPreference = ViewModel.ConfigurationValues.ShowMediumPreference;
            var showPushAsMediumPreference = ViewModel.ConfigurationValues.ShowPushNotificationsAsMediumPreference;

            BindableLayout.SetItemsSource( subscriptions, _viewModel.Subscriptions );
            // The two templates that pass true (single and last) are the only ones that omit the
            // trailing divider, so no divider follows the final row. For example, with three lists
            // only the third row has no divider, and with one list that row has none either.
            BindableLayout.SetItemTemplateSelector( subscriptions, new IndexTemplateSelector
            {
                ItemTemplate = new DataTemplate( () =>
                {
                    return GetItemView( showMediumPreference, showPushAsMediumPreference, false );
                } ),
                SingleItemTemplate = new DataTemplate( () =>
                {
                    return GetItemView( showMediumPreference, showPushAsMediumPreference, true );
                } ),
                FirstItemTemplate = new DataTemplate( () =>
                {
                    return GetItemView( showMediumPreference, showPushAsMediumPreference, false );
                } ),
                LastItemTemplate = new DataTemplate( () =>
                {
                    return GetItemView( showMediumPreference, showPushAsMediumPreference, true );
                } )
            } );

            // Wraps the rows in a default-styled card and replaces the block's content.
            Content = new StyledBorderView
            {
                Content = subscriptions
            }.StyleDefaultCard( false );
        }

        /// <summary>
        /// Builds one row: the name and switch in a two-column grid, then an optional description,
        /// an optional medium picker, and a divider unless isLast is true. The bindings resolve
        /// against the SubscriptionBagBindable that the bindable layout assigns as the row's
        /// binding context.
        /// </summary>
        private View GetItemView( bool showMediumPreference, bool showPushAsMediumPreference, bool isLast )
        {
            var content = new StackLayout();

            // The star column lets the name take the remaining width while the auto column sizes
            // to the switch.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition ( GridLength.Star ),
                    new ColumnDefinition ( GridLength.Auto )
                }
            };

            var displayNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "text-interface-stronger body bold" );
            displayNameLabel.SetBinding( Label.TextProperty, new Binding( "DisplayName" ) );

            // Every row shares the same UpdateSubscription method; the row's own item reaches it
            // through CommandParameter.
            var subscribedCheckBox = new CheckBox
            {
                Command = new AsyncCommand( UpdateSubscription ),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                EditStyle = CheckBoxStyle.Switch
            };
            subscribedCheckBox.SetBinding( CheckBox.IsCheckedProperty, new Binding( "IsSubscribed" ) );
            // The "." path binds the whole item, so the command receives the row's
            // SubscriptionBagBindable.
            subscribedCheckBox.SetBinding( CheckBox.CommandParameterProperty, new Binding( "." ) );

            grid.Add( displayNameLabel, 0, 0 );
            grid.Add( subscribedCheckBox, 1, 0 );

            content.Add( grid );

            if ( ViewModel.ConfigurationValues.ShowDescription )
            {
                var descriptionLabel = new Label().AddCssClass( "paragraph text-interface-strong footnote" );
                descriptionLabel.SetBinding( Label.TextProperty, new Binding( "Description" ) );
                // Hides the label when the description is null, empty or whitespace, so it leaves
                // no blank space.
                descriptionLabel.SetBinding( IsVisibleProperty, new Binding( "Description", converter: new StringIsNotNullOrWhiteSpaceConverter() ) );

                content.Add( descriptionLabel );
            }

            if ( showMediumPreference )
            {
                var mediumPreferenceSegmentPicker = new SegmentPicker()
                    .AddCssClass( "mt-8" );
                
                // The handler finds the row's item through the picker's binding context, so one
                // handler serves all rows.
                mediumPreferenceSegmentPicker.SegmentSelected += MediumPreferenceSegmentPicker_SegmentSelected;
                
                var segments = new List<PickerItem>
                {
                    new PickerItem( "Email", CommunicationType.Email.ToString() ),
                    new PickerItem( "SMS", CommunicationType.SMS.ToString() ),
                };

                // Push is appended last, so the index arithmetic below stays the same with or
                // without it.
                if ( showPushAsMediumPreference )
                {
                    segments.Add( new PickerItem( "Push", CommunicationType.PushNotification.ToString() ) );
                }

                // Bound to the switch rather than the item, so the picker appears and disappears
                // with the switch's checked state.
                mediumPreferenceSegmentPicker.SetBinding( IsVisibleProperty, new Binding( "IsChecked", source: subscribedCheckBox ) );

                mediumPreferenceSegmentPicker.Options = segments;

                // The picker index is always one less than the enum's numeric value. Index 0 maps
                // to numeric value 1 and back, so this depends on the segment order matching the
                // enum order.
                mediumPreferenceSegmentPicker.SetBinding( SegmentPicker.SelectedIndexProperty,
                    new Binding( "CommunicationPreference",
                    converter: new IxroVo.Utilities.CustomValueConverter<CommunicationType, int>
                    (
                        // (use 1 as an offset) Convert the communication type to the selected segment.
                        ct => ( int ) ct - 1,
                        // (use 1 as an offset) Convert the selected segment to the communication type.
                        i => ( CommunicationType ) ( i + 1 )
                    ) )
                );

                content.Add( mediumPreferenceSegmentPicker );
            }

            // Skipped for the last and single templates, so no divider follows the final row.
            if ( !isLast )
            {
                content.Add( new Divider().AddCssClass( "my-8" ) );
            }

            return content;
        }

        private async Task GetCommunicationListData()
        {
            // Returns one SubscriptionViewModel per communication list available to the person.
            var response = await this.InvokeBlockActionAsync<IEnumerable<SubscriptionViewModel>>( "GetSubscriptionsData" );

            // On failure or missing data, Subscriptions is left unchanged and the view is built
            // without it.
            if ( !response.IsSuccess || response.Data == null)
            {
                return;
            }

            // Copies each bag into a bindable item so the row views can bind to and update its
            // values.
            _viewModel.Subscriptions = response.Data.Select( svm => SubscriptionBagBindable.CopyFromBag( svm ) ).ToList();
        }

        /// <summary>
        /// Updates the subscription.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task UpdateSubscription( object parameter )
        {
            // The parameter passed in is the `SubscriptionBagBindable` item associated with the clicked `CheckBox`. We pass this command as the command paramter to make the command reusable,
            // so that each `CheckBox` could have it's own subscription but just reuse the command.
            if ( !( parameter is SubscriptionBagBindable bagBindable ) )
            {
                // Ignores any parameter that is not a row item, such as a null value before the
                // binding is applied.
                return;
            }

            // The method takes a dictionary of method parameters, which gets reformatted to a .Net object
            // that API page creates. The keys in this dictionary MUST match the parameter names on the
            // C# API method you're calling on the server.
            var parameters = new Dictionary<string, object>
            {
                ["CommunicationListGuid"] = bagBindable.CommunicationListGuid,
                ["Subscribed"] = bagBindable.IsSubscribed
            };

            // Sends the item's IsSubscribed value as the desired state for that list.
            var response = await InvokeBlockActionAsync( "UpdateSubscription", parameters );

            if ( !response.IsSuccess )
            {
                // Only a toast is shown here; the call does not throw.
                await ShowToastAsync( "Unable to update your preferences.", ToastHelper.ToastDuration.Short );
            }
        }

        /// <summary>
        /// Updates the communication preference.
        /// </summary>
        /// <param name="communicationListGuid">The communication list unique identifier to update the CommunicationPreference for.</param>
        /// <param name="communicationType">Type of the communication.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task UpdateCommunicationPreference( Guid communicationListGuid, CommunicationType communicationType )
        {
            // The keys must match the server action's parameter names, as with UpdateSubscription.
            var parameters = new Dictionary<string, object>
            {
                ["CommunicationListGuid"] = communicationListGuid,
                ["CommunicationType"] = communicationType
            };

            // Called from the segment handler once per selection.
            var response = await InvokeBlockActionAsync( "UpdateCommunicationPreference", parameters );

            if ( !response.IsSuccess )
            {
                // Uses the same short toast as a failed subscription update.
                await ShowToastAsync( "Unable to update your preferences.", ToastHelper.ToastDuration.Short );
            }
        }

        /// <summary>
        /// Handles the SegmentSelected event of the MediumPreferenceSegmentPicker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="selectedSegment">The selected segment.</param>
        private async void MediumPreferenceSegmentPicker_SegmentSelected( object sender, string selectedSegment )
        {
            var segmentPicker = sender as SegmentPicker;
            // The picker inherits the row's binding context, which identifies the list to update.
            var subscription = segmentPicker?.BindingContext as SubscriptionBagBindable;

            if ( subscription != null )
            {
                // The segment string is converted to CommunicationType by ConvertToEnum before it
                // is sent.
                await UpdateCommunicationPreference( subscription.CommunicationListGuid, selectedSegment.ConvertToEnum<CommunicationType>() );
            }
        }

        /// <summary>
        /// Holds the state the block's content binds to.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// A plain list, so replacing it after the items source is set is not picked up by the
            /// layout.
            /// </summary>
            public List<SubscriptionBagBindable> Subscriptions { get; set; }
        }

        /// <summary>
        /// A subscription bag that can be used with BindableProperty calls.
        /// </summary>
        private class SubscriptionBagBindable : ViewModelBindableObject
        {
            /// <summary>
            /// Bound to the row's bold title label.
            /// </summary>
            public string DisplayName
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Shown under the title only when ShowDescription is on and this is not blank.
            /// </summary>
            public string Description
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Identifies the list in both update actions; it is not shown in the row.
            /// </summary>
            public Guid CommunicationListGuid
            {
                get
                {
                    return GetValue<Guid>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Bound to the switch and sent as "Subscribed" when the switch is toggled.
            /// </summary>
            public bool IsSubscribed
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Gets or sets the communication preference.
            /// </summary>
            /// <value>
            /// The communication preference.
            /// </value>
            public CommunicationType CommunicationPreference
            {
                // Read through the offset converter to select the picker segment.
                get
                {
                    return GetValue<CommunicationType>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Copies from a <see cref="SubscriptionViewModel"/> bag.
            /// </summary>
            /// <param name="bag">The <see cref="SubscriptionViewModel"/> that the data should be copied from.</param>
            /// <returns></returns>
            public static SubscriptionBagBindable CopyFromBag( SubscriptionViewModel bag )
            {
                // Maps the bag's CommunicationListDescription onto Description, and the other
                // fields by matching names.
                return new SubscriptionBagBindable
                {
                    CommunicationListGuid = bag.CommunicationListGuid,
                    CommunicationPreference = bag.CommunicationPreference,
                    Description = bag.CommunicationListDescription,
                    DisplayName = bag.DisplayName,
                    IsSubscribed = bag.IsSubscribed
                };
            }
        }
    }
}

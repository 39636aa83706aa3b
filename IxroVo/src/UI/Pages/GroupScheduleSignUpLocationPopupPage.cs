/*
 * Presents a modal list of location choices for a schedule sign-up and hands the schedule back
 * through a callback once the modal closes. Each choice button writes its location Guid onto the
 * schedule before popping the modal, while "No Preference" pops without changing it. The
 * constructor subscribes to the application's ModalPopped event, and that handler invokes the
 * callback, so both kinds of button reach the callback through the same path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Commands;
using IxroVo.Cms;
using IxroVo.ViewModels.Groups;
using ScrollView = IxroVo.Cms.ScrollView;

namespace IxroVo.UI.Pages
{
    public class GroupScheduleSignUpLocationPopupPage : ContentPage
    {
        private Func<PersonScheduleSignUpViewModel, Task> _onDismissCallback;

        private PersonScheduleSignUpViewModel _schedule;

        public GroupScheduleSignUpLocationPopupPage( List<ListItemViewModel> result, PersonScheduleSignUpViewModel schedule, Func<PersonScheduleSignUpViewModel, Task> onDismissCallback )
        {
            Title = "Location Preference?";
            _onDismissCallback = onDismissCallback;
            _schedule = schedule;

            Application.Current.ModalPopped += Current_ModalPopped;

            SetContent( result );
        }

        private void Current_ModalPopped( object sender, ModalPoppedEventArgs e )
        {
            // The callback receives the same schedule object the buttons may have updated.
            // Unsubscribing afterward makes the handler run for one pop only.
            _onDismissCallback.Invoke( _schedule );

            Application.Current.ModalPopped -= Current_ModalPopped;
        }

        private void SetContent( List<ListItemViewModel> result )
        {
            var stack = new StackLayout()
                .AddCssClass( "button-container" );

            // Each iteration's item is a fresh variable, so every button's command captures its
            // own option.
            foreach ( var item in result )
            {
                stack.Children.Add( new Button()
                {
                    Text = item.Text,
                    Command = new AsyncCommand( async () =>
                    {
                        await DismissWithLocationGuidParameter( item.Value.AsGuid() );
                    } )
                }.AddCssClass( "btn btn-primary" ) );
            }

            stack.Children.Add( new Button
            {
                Text = "No Preference",
                Command = new AsyncCommand( async () =>
                {
                    await Navigation.PopModalAsync();
                } )
            }.AddCssClass( "btn btn-default" ) );

            var scrollView = new ScrollView().AddCssClass( "schedule-signup-popup" );
            {
                var contentLayout = new StackLayout
                    {
                        Spacing = 2
                    }
                .AddCssClass( "content-layout" );

                contentLayout.Children.Add( new Label { Text = "Location Preference?" }.AddCssClass( "h3" ) );
                contentLayout.Children.Add( new Label { Text = "Select one of the options below." }.AddCssClass( "text" ) );
                contentLayout.Children.Add( stack );

                scrollView.Content = contentLayout;
            }

            Content = scrollView;
        }

        /// <summary>
        /// Stores the selected location on the schedule, if any, and dismisses the page.
        /// </summary>
        /// <param name="locationGuid">The unique identifier of the selected location.</param>
        private async Task DismissWithLocationGuidParameter( Guid? locationGuid )
        {
            // When the option's value does not convert to a Guid, LocationGuid keeps its previous
            // value and the modal still closes. Setting it before the pop means the callback sees
            // the choice.
            if ( locationGuid.HasValue )
            {
                _schedule.LocationGuid = locationGuid.Value;
            }

            await Navigation.PopModalAsync();
        }
    }
}

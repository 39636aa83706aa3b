/*
 * Builds a decline form that shows a caller-supplied view above a reason picker, which may be
 * required or optional, and a Submit button. SetLayout rebuilds the whole content each time it
 * runs, creating a new picker filled with a blank entry followed by the decline reasons. Submit
 * awaits DeclineButtonCommand with DeclineButtonParameter. RefreshView rebuilds the layout while
 * carrying the picker's selection across, and DeclineReason reads the selected value from
 * whichever picker is current.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Commands;
using IxroVo.Cms;

namespace IxroVo.UI.Pages
{
    public class GroupScheduleToolboxConfirmPage : ContentPage
    {
        private IxroVo.Cms.Picker _picker;

        private List<ListItemViewModel> _declineReasons;

        private bool _declineReasonRequired;

        private string _errorMessage;

        private PickerItem _selectedValue;

        private View _view;

        public string DeclineReason
        {
            get
            {
                return _picker.SelectedValue;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value.ToStringSafe();
            }
        }

        public Func<object, Task> DeclineButtonCommand { get; set; }

        public object DeclineButtonParameter { get; set; }

        public GroupScheduleToolboxConfirmPage( View view, List<ListItemViewModel> declineReasons, bool declineReasonRequired )
        {
            _declineReasonRequired = declineReasonRequired;
            _declineReasons = declineReasons;
            _view = view;
            SetLayout( view );
        }

        public void SetLayout( View view )
        {
            var pageContainer = new StackLayout()
                .AddCssClass( "schedule-toolbox-confirm-decline-container p-16 spacing-24" );

            // The toast appears only when the layout is built with a non-blank ErrorMessage, so a
            // message set after construction is shown when RefreshView rebuilds the layout.
            if ( ErrorMessage.IsNotNullOrWhiteSpace() )
            {
                new ShowToastCommand()
                    .ExecuteAsync( new ShowToastParameters
                    {
                        Text = ErrorMessage
                    } );
            }

            if ( view != null )
            {
                // A view can belong to only one layout, so on a rebuild it is first removed from
                // the container built last time before being added to the new one.
                if ( view.Parent != null )
                {
                    var parent = view.Parent as Layout;
                    if ( parent != null )
                    {
                        parent.Children.Remove( view );
                    }
                }

                pageContainer.Children.Add( view );
            }

            var pickerContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual,
            }.AddCssClass( "schedule-toolbox-picker-container" );

            _picker = new IxroVo.Cms.Picker
            {
                Label = "Decline Reason",
                IsRequired = _declineReasonRequired
            }.AddCssClass( "schedule-toolbox-picker" );

            // The empty first item gives the picker a blank choice ahead of the reasons.
            _picker.Items.Add( new PickerItem() );

            foreach ( var item in _declineReasons )
            {
                _picker.Items.Add( new PickerItem( item.Text, item.Value ) );
            }

            pickerContainer.Fields.Add( _picker );

            var btn = new Button
            {
                Text = "Submit",
                Command = new AsyncCommand( async () =>
                {
                    await DeclineButtonCommand( DeclineButtonParameter );
                } ),
                StyleClass = new string[]
                {
                    "btn",
                    "btn-outline-danger",
                    "decline-button"
                }
            };

            pageContainer.Children.Add( pickerContainer );
            pageContainer.Children.Add( btn );
            Content = pageContainer;
        }

        public void RefreshView()
        {
            // The selection must be captured before SetLayout replaces _picker with a new
            // instance, and it is then assigned to that new picker afterward.
            _selectedValue = _picker.SelectedItem;
            SetLayout(_view);
            _picker.SelectedItem = _selectedValue;
        }
    }
}

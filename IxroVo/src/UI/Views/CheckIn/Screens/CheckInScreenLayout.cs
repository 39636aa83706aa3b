/*
 * Lays out a check-in screen as a three-row grid: a header built from the attendee, title and
 * subtitle, then the caller's content in a scroll view, then a bottom row of Previous and Next
 * buttons. Each button appears only when its command is given. The Next button gets its enabled
 * state and text through bindings to this grid's own bindable properties, so callers set or bind
 * those properties rather than touching the button.
 */
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using IxroVo;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    public class CheckInScreenLayout : Grid
    {
        /// <summary>
        /// Defaults to true, so a Next button starts enabled unless this is set or bound otherwise.
        /// </summary>
        public static readonly BindableProperty IsNextButtonEnabledProperty = BindableProperty.Create(nameof( IsNextButtonEnabled ), typeof( bool ), typeof( CheckInScreenLayout ), true, BindingMode.TwoWay );

        public bool IsNextButtonEnabled
        {
            get { return (bool)GetValue( IsNextButtonEnabledProperty ); }
            set { SetValue( IsNextButtonEnabledProperty, value ); }
        }

        /// <summary>
        /// Defaults to "Next"; the Next button's text follows this value through the binding made
        /// in the constructor.
        /// </summary>
        public static readonly BindableProperty NextButtonTextProperty = BindableProperty.Create( nameof( NextButtonText ), typeof( string ), typeof( CheckInScreenLayout ), "Next", BindingMode.TwoWay );

        public string NextButtonText
        {
            get { return (string)GetValue( NextButtonTextProperty ); }
            set { SetValue( NextButtonTextProperty, value ); }
        }

        public CheckInScreenLayout( string title, string subtitle, View content, AttendeeBag currentAttendee, ICommand prevCommand, ICommand nextCommand = null )
        {
            this.AddCssClass( "checkin-screen-layout gap-row-24" );

            // Header and buttons size to their content and the middle row takes the remaining
            // height, so long content scrolls instead of pushing the buttons off screen.
            RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
            RowDefinitions.Add( new RowDefinition( GridLength.Star ) );
            RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );

            // The header of the screen, which includes the title and subtitle.
            var header = new ScreenHeaderView( currentAttendee, title, subtitle );
            // No row is set, so the header lands in row 0.
            Add( header );

            // The inner content of the screen.
            var innerContent = new ScrollView
            {
                Content = content,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            }.Row( 1 );
            Add( innerContent );

            // The action buttons for the screen, such as "Previous" and "Next".
            var bottomGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Auto ),
                    new ColumnDefinition( GridLength.Star )
                }
            }
                .AddCssClass("gap-column-8")
                .Row( 2 );

            // Previous sits in the Auto column 0; with no command, no button is added and that
            // column stays empty.
            if ( prevCommand != null )
            {
                var prevButton = new Button
                {
                    Command = prevCommand,
                    Text = "Previous"
                }.AddCssClass( "btn btn-outline-primary" );

                bottomGrid.Add( prevButton );
            }

            if ( nextCommand != null )
            {
                var nextButton = new Button
                {
                    Command = nextCommand,
                    HorizontalOptions = LayoutOptions.Fill
                }
                    .AddCssClass( "btn btn-primary" )
                    .Column( 1 )
                    .Bind( Button.IsEnabledProperty, nameof( IsNextButtonEnabled ), source: this )
                    .Bind( Button.TextProperty, nameof( NextButtonText ), source: this );

                bottomGrid.Add( nextButton );
            }

            Add( bottomGrid );
        }
    }
}

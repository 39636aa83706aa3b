/*
 * Builds the onboarding hello screen in code as a two-row grid: the top row scrolls a header, a
 * vertical flip view that swaps between phone and email entry, and a picker of other sign-in
 * options, while the bottom row holds link buttons and a primary next button. Each changing value,
 * visibility flag and command is bound to a path under "Onboarding.Hello", resolved against
 * whatever binding context the returned view inherits. The finished grid becomes the content of a
 * KeyboardResponsiveView, which is what the method returns.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo
{
    public partial class DefaultTemplates : ResourceDictionary
    {
        /// <summary>
        /// Builds the onboarding hello screen where the person enters a
        /// mobile number or email address to receive a login code.
        /// </summary>
        private static View CreateOnboardingHelloTemplate()
        {
            // Row 0 takes all height left over (Star) and row 1 sizes to the sticky content
            // (Auto), so the buttons stay at the bottom and the scroll view gets the rest.
            var layout = new Grid
            {
                StyleClass = new List<string> { "screen", "screen-hello" },
                RowDefinitions = new RowDefinitionCollection( new RowDefinition( GridLength.Star ), new RowDefinition( GridLength.Auto ) )
            };

            var scrollView = new Cms.ScrollView();
            scrollView.SetValue( Cms.ScrollView.IsBounceEnabledProperty, false );

            // Three auto-sized rows, in order: header (row 0), flip view (row 1), other options
            // (row 2).
            var content = new Grid
            {
                StyleClass = new List<string> { "screen-content", "gap-row-24" },
                RowDefinitions = new RowDefinitionCollection( new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ) )
            };

            var header = new ContentView();
            // The header's whole content is bound, so the bound object supplies a view here rather
            // than just text.
            header.SetBinding( ContentView.ContentProperty, new Binding( "Onboarding.Hello.HeaderView" ) );
            header.StyleClass = new List<string> { "header" };
            Grid.SetRow( header, 0 );
            content.Children.Add( header );

            var flipView = new Cms.FlipView();
            // The bound IsFlipViewFlipped flag picks which face is shown, with the phone container
            // as front and the email container as back; Easing.CubicInOut shapes the flip
            // animation.
            flipView.SetValue( Cms.FlipView.OrientationProperty, Cms.FlipView.FlipOrientation.Vertical );
            flipView.SetBinding( Cms.FlipView.IsFlippedProperty, new Binding( "Onboarding.Hello.IsFlipViewFlipped" ) );
            flipView.SetValue( Cms.FlipView.EasingProperty, Easing.CubicInOut );
            Grid.SetRow( flipView, 1 );

            var phoneContainer = new Cms.FieldContainer
            {
                StyleClass = new List<string> { "mobile-number" }
            };

            var phoneNumberBox = new Cms.PhoneNumberBox();
            phoneNumberBox.SetValue( Cms.PhoneNumberBox.LabelProperty, "Mobile Number" );
            phoneNumberBox.SetBinding( Cms.PhoneNumberBox.PhoneNumberProperty, new Binding( "Onboarding.Hello.MobileNumber" ) );
            phoneNumberBox.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Onboarding.Hello.IsMobileNumberVisible" ) );
            // Only the phone box uses AutoFocus; the email box gets focus handling from
            // FocusBehavior instead.
            phoneNumberBox.AutoFocus = true;
            phoneContainer.Fields.Add( phoneNumberBox );
            flipView.SetValue( Cms.FlipView.FrontViewProperty, phoneContainer );

            var emailContainer = new Cms.FieldContainer
            {
                StyleClass = new List<string> { "email" }
            };

            var emailBox = new Cms.EmailBox();
            // The label goes through Cms.TextBox.LabelProperty, while the text and return command
            // use Entry properties.
            emailBox.SetValue( Cms.TextBox.LabelProperty, "Email Address" );
            emailBox.SetBinding( Entry.TextProperty, new Binding( "Onboarding.Hello.Email" ) );
            emailBox.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Onboarding.Hello.IsEmailVisible" ) );
            // Pressing return in the email box runs the same NextScreenCommand as the next button,
            // so keyboard submit and tapping Next share one path; the phone box has no return
            // command bound.
            emailBox.SetBinding( Entry.ReturnCommandProperty, new Binding( "Onboarding.Hello.NextScreenCommand" ) );
            emailBox.Behaviors.Add( new UI.Behaviors.FocusBehavior() );
            emailContainer.Fields.Add( emailBox );
            flipView.SetValue( Cms.FlipView.BackViewProperty, emailContainer );

            // Added only after both faces are set; its grid row was already set to 1.
            content.Children.Add( flipView );

            var otherOptions = new StackLayout();
            otherOptions.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Onboarding.Hello.IsOtherLoginOptionsVisible" ) );
            otherOptions.StyleClass = new List<string> { "other-signin-options", "spacing-8" };
            Grid.SetRow( otherOptions, 2 );

            var otherOptionsLabel = new Label
            {
                Text = "Other Sign-in Options",
                StyleClass = new List<string> { "other-signin-text", "footnote", "text-interface-medium" },
                HorizontalOptions = LayoutOptions.Center
            };
            otherOptions.Children.Add( otherOptionsLabel );

            var segmentPicker = new Cms.SegmentPicker();
            // Choosing a segment runs ToggleFlipViewCommand; the options are added in the order
            // Phone, then Email.
            segmentPicker.SetBinding( Cms.SegmentPicker.SegmentSelectedCommandProperty, new Binding( "Onboarding.Hello.ToggleFlipViewCommand" ) );
            segmentPicker.Options.Add( new Cms.PickerItem { Text = "Phone" } );
            segmentPicker.Options.Add( new Cms.PickerItem { Text = "Email" } );
            otherOptions.Children.Add( segmentPicker );

            var codeDescription = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "We'll send you a code to log you in.",
                StyleClass = new List<string> { "code-description", "text-interface-strong", "subheadline" }
            };
            otherOptions.Children.Add( codeDescription );

            content.Children.Add( otherOptions );

            // Only the content grid scrolls; the scroll view gets no row, so it sits in the
            // default row 0 of the outer grid.
            scrollView.Content = content;
            layout.Children.Add( scrollView );

            var stickyContent = new ContentView
            {
                StyleClass = new List<string> { "sticky-content" }
            };
            // Row 1 is the Auto row, so this block keeps its own height and is not scrolled.
            Grid.SetRow( stickyContent, 1 );

            // Two star rows split the sticky grid's height equally between the link buttons and
            // the next button.
            var stickyGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection( new RowDefinition( GridLength.Star ), new RowDefinition( GridLength.Star ) )
            };

            var linkButtons = new HorizontalStackLayout();
            Grid.SetRow( linkButtons, 0 );

            var loginButton = new Button
            {
                Text = "Log In",
                StyleClass = new List<string> { "btn", "btn-link", "login-button" }
            };
            // Log In and Continue As Guest each have their own visibility binding, so either, both
            // or neither can show in the shared horizontal row.
            loginButton.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Onboarding.Hello.IsLoginButtonVisible" ) );
            loginButton.SetBinding( Button.CommandProperty, new Binding( "Onboarding.Hello.ShowLoginCommand" ) );
            loginButton.VerticalOptions = LayoutOptions.Center;
            linkButtons.Children.Add( loginButton );

            var skipButton = new Button
            {
                Text = "Continue As Guest",
                StyleClass = new List<string> { "btn", "btn-link", "skip-button" }
            };
            skipButton.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Onboarding.Hello.IsSkipButtonVisible" ) );
            skipButton.SetBinding( Button.CommandProperty, new Binding( "Onboarding.Hello.SkipScreenCommand" ) );
            skipButton.VerticalOptions = LayoutOptions.Center;
            linkButtons.Children.Add( skipButton );

            stickyGrid.Children.Add( linkButtons );

            var nextButton = new Button();
            // The button text is bound rather than fixed, so the label can change as the screen's
            // state changes.
            nextButton.SetBinding( Button.TextProperty, new Binding( "Onboarding.Hello.NextButtonText" ) );
            Grid.SetRow( nextButton, 1 );
            nextButton.StyleClass = new List<string> { "btn", "btn-primary", "sticky-button" };
            nextButton.HorizontalOptions = LayoutOptions.Fill;
            // Shares NextScreenCommand with the email box's return key.
            nextButton.SetBinding( Button.CommandProperty, new Binding( "Onboarding.Hello.NextScreenCommand" ) );
            nextButton.VerticalOptions = LayoutOptions.Center;
            stickyGrid.Children.Add( nextButton );

            stickyContent.Content = stickyGrid;
            layout.Children.Add( stickyContent );

            // The full layout, sticky row included, becomes the content of this wrapper, which is
            // the view returned to the caller.
            var view = new UI.Views.KeyboardResponsiveView();
            view.SetValue( ContentView.ContentProperty, layout );

            return view;
        }
    }
}

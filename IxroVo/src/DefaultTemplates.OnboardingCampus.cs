/*
 * Builds the onboarding campus screen entirely in code and returns it as a view tree whose data
 * comes from bindings to paths under "Onboarding.Campus" on the inherited binding context. The
 * scrolling part stacks a header, a campus picker field and a row of two alternative-choice
 * buttons. A footer row holds the Back and Next buttons, which stay outside the scroll view. The
 * row and column indices are set on each child before it is added to its parent grid. The method
 * holds no state, so each call produces a fresh, independent tree.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;

using IxroVo.UI;
using IxroVo.UI.Views;

namespace IxroVo
{
    public partial class DefaultTemplates : ResourceDictionary
    {
        /// <summary>
        /// Creates the content of the campus screen shown during onboarding.
        /// </summary>
        /// <returns>The view that hosts the campus screen.</returns>
        internal static View CreateOnboardingCampusView()
        {
            var headerView = new ContentView
            {
                StyleClass = new List<string> { "header" }
            };
            // The header's content is not built here; whatever view the bound HeaderView property
            // supplies becomes its content.
            headerView.SetBinding(ContentView.ContentProperty, "Onboarding.Campus.HeaderView");
            // Grid.SetRow only records the row on the child; it takes effect once the child is
            // added to contentGrid below.
            Grid.SetRow(headerView, 0);

            var campusPicker = new Cms.Picker
            {
                StyleClass = new List<string> { "campus" }
            };
            // The items list is bound through the base MAUI Picker property, while the selection
            // is bound through the Cms.Picker SelectedValue property.
            campusPicker.SetBinding(Microsoft.Maui.Controls.Picker.ItemsSourceProperty, "Onboarding.Campus.Campuses");
            campusPicker.SetBinding(Cms.Picker.SelectedValueProperty, "Onboarding.Campus.SelectedCampus");

            var campusField = new Cms.FieldContainer
            {
                StyleClass = new List<string> { "campus-field", "spacing-24" }
            };
            Grid.SetRow(campusField, 1);
            campusField.SetValue(Cms.FieldContainer.FieldLayoutProperty, FieldLayout.Individual);
            // The picker reaches the screen only through this field container's Fields collection,
            // not as a direct grid child.
            campusField.Fields.Add(campusPicker);

            var attendOnlineButton = new Button
            {
                Text = "I Attend Online",
                StyleClass = new List<string> { "btn", "btn-default", "btn-outline-primary", "btn-sm", "attend-online-button" },
                VerticalOptions = LayoutOptions.Center
            };
            // Visibility and command both come from the binding context, so the view-model decides
            // whether this option is offered.
            attendOnlineButton.SetBinding(VisualElement.IsVisibleProperty, "Onboarding.Campus.IsAttendOnlineButtonVisible");
            attendOnlineButton.SetBinding(Button.CommandProperty, "Onboarding.Campus.AttendOnlineCommand");
            // Column 0 places this button on the left; the Don't Attend button takes column 1.
            Grid.SetColumn(attendOnlineButton, 0);

            var doNotAttendButton = new Button
            {
                Text = "I Don't Attend",
                StyleClass = new List<string> { "btn", "btn-default", "btn-outline-primary", "btn-sm", "do-not-attend-button" },
                VerticalOptions = LayoutOptions.Center
            };
            doNotAttendButton.SetBinding(VisualElement.IsVisibleProperty, "Onboarding.Campus.IsDoNotAttendButtonVisible");
            doNotAttendButton.SetBinding(Button.CommandProperty, "Onboarding.Campus.DoNotAttendCommand");
            Grid.SetColumn(doNotAttendButton, 1);

            // Two star columns split the width equally, so on a 320-unit-wide grid each button
            // gets about 156 units after the 8-unit gap class.
            var otherCampusButtons = new Grid
            {
                StyleClass = new List<string> { "other-campus-buttons", "gap-column-8" },
                ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star))
            };
            Grid.SetRow(otherCampusButtons, 2);
            otherCampusButtons.Children.Add(attendOnlineButton);
            otherCampusButtons.Children.Add(doNotAttendButton);

            // Three Auto rows size to their content, matching the row indices 0, 1 and 2 given to
            // the header, the field and the button row.
            var contentGrid = new Grid
            {
                StyleClass = new List<string> { "screen-content", "content", "gap-row-24" },
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto))
            };
            contentGrid.Children.Add(headerView);
            contentGrid.Children.Add(campusField);
            contentGrid.Children.Add(otherCampusButtons);

            var scrollView = new Cms.ScrollView
            {
                Content = contentGrid
            };
            // Turns off the bounce effect on this scroll view.
            scrollView.SetValue(Cms.ScrollView.IsBounceEnabledProperty, false);
            // Row 0 of screenGrid is a star row, so the scroll area takes whatever height the
            // footer row leaves.
            Grid.SetRow(scrollView, 0);

            var backButton = new Button
            {
                Text = "Back",
                StyleClass = new List<string> { "btn", "btn-link", "back-button" },
                VerticalOptions = LayoutOptions.Center
            };
            backButton.SetBinding(VisualElement.IsVisibleProperty, "Onboarding.Campus.IsBackButtonVisible");
            backButton.SetBinding(Button.CommandProperty, "Onboarding.Campus.BackScreenCommand");

            var nextButton = new Button
            {
                StyleClass = new List<string> { "btn", "btn-primary", "next-button" },
                VerticalOptions = LayoutOptions.Center
            };
            // The Next button has no fixed text; its label comes entirely from the binding.
            nextButton.SetBinding(Button.TextProperty, "Onboarding.Campus.NextButtonText");
            nextButton.SetBinding(Button.CommandProperty, "Onboarding.Campus.NextScreenCommand");

            // SpaceBetween pushes Back to the start edge and Next to the end edge.
            var actionsLayout = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceBetween
            };
            actionsLayout.Children.Add(backButton);
            actionsLayout.Children.Add(nextButton);

            var stickyContent = new ContentView
            {
                StyleClass = new List<string> { "sticky-content" },
                Content = actionsLayout
            };
            // The footer sits in screenGrid's Auto row below the scroll view, so these buttons
            // stay in place while the content scrolls.
            Grid.SetRow(stickyContent, 1);

            var screenGrid = new Grid
            {
                StyleClass = new List<string> { "screen", "screen-campus" },
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto))
            };
            screenGrid.Children.Add(scrollView);
            screenGrid.Children.Add(stickyContent);

            // The finished screen grid is returned as the content of a KeyboardResponsiveView
            // rather than directly.
            return new KeyboardResponsiveView
            {
                Content = screenGrid
            };
        }
    }
}

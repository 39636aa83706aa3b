/*
 * Builds the view trees for two onboarding screens and returns each from its LoadDataTemplate as a
 * keyboard-responsive view: one screen asks for a verification code and the other asks for a first
 * and last name. Both screens have the same shape. A header and a field container are stacked in a
 * scrolling content grid in the star-sized top row, and a sticky bar of Back and Confirm buttons
 * sits in the auto-sized bottom row. Every displayed value and command is a binding path under
 * "Onboarding.CodeSent" or "Onboarding.Name", so the binding context the view inherits must expose
 * those paths. Each call creates a new tree and a new name scope, so repeated calls share no
 * elements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;

namespace IxroVo
{
    public partial class DefaultTemplates : ResourceDictionary
    {
        private sealed partial class CodeSentScreenTemplate
        {
            /// <summary>
            /// Builds the tree from the inside out: fields, then content grid, scroll view, button
            /// bar, screen grid, and finally the wrapping view. Each layer is finished before it is
            /// placed in its parent.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var header = new ContentView
                {
                    StyleClass = new List<string> { "header" }
                };
                // The header is whatever view the bound object exposes at this path, so the view
                // model decides what appears above the field.
                header.SetBinding( ContentView.ContentProperty, "Onboarding.CodeSent.HeaderView" );
                header.SetValue( Grid.RowProperty, 0 );

                var verificationCode = new Cms.TextBox();
                verificationCode.SetValue( Cms.TextBox.LabelProperty, "Verification Code" );
                // MaxLength caps the entry at six characters. The numeric keyboard only chooses
                // which on-screen keyboard is shown and does not itself check the text that
                // reaches the bound property.
                verificationCode.SetValue( InputView.MaxLengthProperty, 6 );
                verificationCode.SetValue( Entry.KeyboardProperty, Keyboard.Numeric );
                verificationCode.SetBinding( Entry.TextProperty, "Onboarding.CodeSent.VerificationCode" );
                // Pressing return runs the same command as the Confirm button below, so both ways
                // of submitting the code follow one path.
                verificationCode.SetBinding( Entry.ReturnCommandProperty, "Onboarding.CodeSent.NextScreenCommand" );
                ( ( ICollection<Behavior> ) verificationCode.GetValue( VisualElement.BehaviorsProperty ) ).Add( new UI.Behaviors.FocusBehavior() );

                // The container wraps the single code box so it is laid out and styled as a form
                // field.
                var fieldContainer = new Cms.FieldContainer
                {
                    StyleClass = new List<string> { "verification-code" }
                };
                // Row 1 of the content grid places the field directly under the header in row 0.
                fieldContainer.SetValue( Grid.RowProperty, 1 );
                ( ( Collection<UI.IRockField> ) fieldContainer.GetValue( Cms.FieldContainer.FieldsProperty ) ).Add( verificationCode );

                // Both rows are Auto, so each is only as tall as its child; the gap-row-24 class
                // supplies the spacing between them.
                var content = new Grid
                {
                    StyleClass = new List<string> { "screen-content", "gap-row-24" },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition( GridLength.Auto ),
                        new RowDefinition( GridLength.Auto )
                    }
                };
                content.Children.Add( header );
                content.Children.Add( fieldContainer );

                // Scrolling keeps the header and field reachable when the keyboard or a short
                // screen leaves less height than the content needs.
                var scrollView = new Cms.ScrollView();
                scrollView.SetValue( Cms.ScrollView.IsBounceEnabledProperty, false );
                scrollView.SetValue( Grid.RowProperty, 0 );
                scrollView.Content = content;

                var backButton = new Button
                {
                    Text = "Back",
                    StyleClass = new List<string> { "btn", "btn-link", "back-button" },
                    VerticalOptions = LayoutOptions.Center
                };
                backButton.SetBinding( Button.CommandProperty, "Onboarding.CodeSent.BackScreenCommand" );

                var confirmButton = new Button
                {
                    Text = "Confirm",
                    StyleClass = new List<string> { "btn", "btn-primary", "confirm-button" },
                    VerticalOptions = LayoutOptions.Center
                };
                confirmButton.SetBinding( Button.CommandProperty, "Onboarding.CodeSent.NextScreenCommand" );

                // SpaceBetween pushes the first child, Back, to the left edge and the second,
                // Confirm, to the right, so the order in which they are added matters.
                var buttons = new FlexLayout
                {
                    JustifyContent = FlexJustify.SpaceBetween
                };
                buttons.Children.Add( backButton );
                buttons.Children.Add( confirmButton );

                // The button bar sits outside the scroll view, so it stays in place while the
                // content above it scrolls.
                var stickyContent = new ContentView
                {
                    StyleClass = new List<string> { "sticky-content" },
                    Content = buttons
                };
                stickyContent.SetValue( Grid.RowProperty, 1 );

                // The star row takes whatever height the auto row leaves. For example, on an
                // 800-unit-tall screen with an 80-unit button bar, the scroll view gets 720.
                var screen = new Grid
                {
                    StyleClass = new List<string> { "screen", "screen-code-sent" },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition( GridLength.Star ),
                        new RowDefinition( GridLength.Auto )
                    }
                };
                screen.Children.Add( scrollView );
                screen.Children.Add( stickyContent );

                var view = new UI.Views.KeyboardResponsiveView();
                // A new name scope on the root gives each returned view its own namespace for
                // element names.
                NameScope.SetNameScope( view, new NameScope() );
                // Content is set after the name scope exists, so the screen tree is attached under
                // that scope.
                view.SetValue( ContentView.ContentProperty, screen );

                return view;
            }
        }

        private sealed class NameScreenTemplate
        {
            internal object[] parentValues;
            internal DefaultTemplates root;
            internal NameScope _scope0;
            internal NameScope _scope1;
            internal NameScope _scope2;
            internal NameScope _scope3;
            internal NameScope _scope4;
            internal NameScope _scope5;
            internal NameScope _scope6;
            internal NameScope _scope7;
            internal NameScope _scope8;
            internal NameScope _scope9;
            internal NameScope _scope10;
            internal NameScope _scope11;
            internal NameScope _scope12;
            internal NameScope _scope13;
            internal NameScope _scope14;
            internal NameScope _scope15;
            internal NameScope _scope16;
            internal NameScope _scope17;
            internal NameScope _scope18;
            internal NameScope _scope19;
            internal NameScope _scope20;
            internal NameScope _scope21;
            internal NameScope _scope22;

            /// <summary>
            /// Uses the same layout as the code-sent screen but with two text fields. Only the
            /// first field has the focus behavior and a Next return key, and only the last field
            /// submits on return.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var header = new ContentView
                {
                    StyleClass = new List<string> { "header" }
                };
                header.SetBinding( ContentView.ContentProperty, "Onboarding.Name.HeaderView" );
                header.SetValue( Grid.RowProperty, 0 );

                var fieldContainer = new Cms.FieldContainer();
                fieldContainer.SetValue( Grid.RowProperty, 1 );
                // This container gets the Individual field layout and its own style classes, while
                // the code-sent container keeps its default layout.
                fieldContainer.SetValue( Cms.FieldContainer.FieldLayoutProperty, UI.FieldLayout.Individual );
                fieldContainer.StyleClass = new List<string> { "name-field", "spacing-24" };

                var firstName = new Cms.TextBox();
                firstName.SetValue( Cms.TextBox.LabelProperty, "First Name" );
                firstName.SetBinding( Entry.TextProperty, "Onboarding.Name.FirstName" );
                // The Next return key only changes the key's label. No return command is bound on
                // this field, so pressing it does not submit the form.
                firstName.SetValue( Entry.ReturnTypeProperty, ReturnType.Next );
                ( ( ICollection<Behavior> ) firstName.GetValue( VisualElement.BehaviorsProperty ) ).Add( new UI.Behaviors.FocusBehavior() );
                ( ( Collection<UI.IRockField> ) fieldContainer.GetValue( Cms.FieldContainer.FieldsProperty ) ).Add( firstName );

                // The last name is added second, so it follows the first name in the container's
                // field order.
                var lastName = new Cms.TextBox();
                lastName.SetValue( Cms.TextBox.LabelProperty, "Last Name" );
                lastName.SetBinding( Entry.TextProperty, "Onboarding.Name.LastName" );
                // Return on the last field runs NextScreenCommand, the same command as Confirm, so
                // finishing the form from the keyboard behaves like tapping Confirm.
                lastName.SetBinding( Entry.ReturnCommandProperty, "Onboarding.Name.NextScreenCommand" );
                ( ( Collection<UI.IRockField> ) fieldContainer.GetValue( Cms.FieldContainer.FieldsProperty ) ).Add( lastName );

                var content = new Grid
                {
                    StyleClass = new List<string> { "screen-content", "content", "gap-row-24" },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition( GridLength.Auto ),
                        new RowDefinition( GridLength.Auto )
                    }
                };
                content.Children.Add( header );
                content.Children.Add( fieldContainer );

                // Bounce is turned off here as well, so overscrolling stops at the content's
                // edges.
                var scrollView = new Cms.ScrollView();
                scrollView.SetValue( Cms.ScrollView.IsBounceEnabledProperty, false );
                // No Grid.Row is set, so the scroll view takes the default row 0, the star-sized
                // row of the screen grid.
                scrollView.Content = content;

                var backButton = new Button
                {
                    Text = "Back",
                    StyleClass = new List<string> { "btn", "btn-link", "back-button" },
                    VerticalOptions = LayoutOptions.Center
                };
                // Back and Confirm bind to the Name screen's own commands, so the bound object
                // decides where each one leads.
                backButton.SetBinding( Button.CommandProperty, "Onboarding.Name.BackScreenCommand" );

                var confirmButton = new Button
                {
                    Text = "Confirm",
                    StyleClass = new List<string> { "btn", "btn-primary", "confirm-button" },
                    VerticalOptions = LayoutOptions.Center
                };
                confirmButton.SetBinding( Button.CommandProperty, "Onboarding.Name.NextScreenCommand" );

                var buttons = new FlexLayout
                {
                    JustifyContent = FlexJustify.SpaceBetween
                };
                buttons.Children.Add( backButton );
                buttons.Children.Add( confirmButton );

                var stickyContent = new ContentView
                {
                    StyleClass = new List<string> { "sticky-content" },
                    Content = buttons
                };
                // Row 1 is the Auto row, sized to the button bar's height.
                stickyContent.SetValue( Grid.RowProperty, 1 );

                var screen = new Grid
                {
                    StyleClass = new List<string> { "screen", "screen-name" },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition( GridLength.Star ),
                        new RowDefinition( GridLength.Auto )
                    }
                };
                screen.Children.Add( scrollView );
                screen.Children.Add( stickyContent );

                // The returned view is built the same way as the code-sent screen's view, with its
                // own new name scope and the screen grid as content.
                var view = new UI.Views.KeyboardResponsiveView();
                NameScope.SetNameScope( view, new NameScope() );
                view.SetValue( ContentView.ContentProperty, screen );

                return view;
            }
        }
    }
}

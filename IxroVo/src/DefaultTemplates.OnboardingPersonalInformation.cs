/*
 * Builds the personal information onboarding screen in code and returns it inside a
 * KeyboardResponsiveView. A header and a field container holding gender and birthday fields sit in
 * a grid inside a scroll view that does not bounce. A footer with back and next buttons sits in
 * the outer grid below the scroll view. Every changing value comes from a binding under
 * Onboarding.PersonalInformation, so the binding context must expose that path. Each call builds a
 * new tree and shares no views.
 */
using Microsoft.Maui.Graphics;
using IxroVo.UI.Views;
using System;
using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo
{
    public partial class DefaultTemplates : ResourceDictionary
    {
        /// <summary>
        /// Loads the personal information screen DataTemplate.
        /// </summary>
        /// <returns></returns>
        object? LoadPersonalInformationScreen()
        {
            var header = new ContentView
            {
                StyleClass = new List<string>
                {
                    "header"
                }
            };
            // The header has no content of its own; it shows whatever view the step binds, and
            // stays blank if that path yields nothing.
            header.SetBinding( ContentView.ContentProperty, "Onboarding.PersonalInformation.HeaderView" );
            Grid.SetRow( header, 0 );

            // Visibility and the required flag are bound separately, so the step can hide the
            // gender field or make it optional without touching this layout.
            var gender = new Cms.RadioButtonList();
            gender.SetValue( Cms.RadioButtonList.LabelProperty, "Gender" );
            gender.SetBinding( VisualElement.IsVisibleProperty, "Onboarding.PersonalInformation.IsGenderVisible" );
            gender.SetBinding( Cms.RadioButtonList.IsRequiredProperty, "Onboarding.PersonalInformation.IsGenderRequired" );
            // The converter comes from calling the markup extension's ProvideValue directly with a
            // null service provider, instead of through XAML parsing.
            gender.SetBinding( Cms.RadioButtonList.SelectedValueProperty, new Binding
            {
                Path = "Onboarding.PersonalInformation.Gender",
                Converter = ( ( IMarkupExtension<IValueConverter> ) new Conversion.GenericEnumValueConverter() ).ProvideValue( null )
            } );
            // Each option uses the same string for its name and its value. The value is what the
            // selected value binding passes through the converter.
            gender.Options.Add( new Cms.Parameter
            {
                Name = "Male",
                Value = "Male"
            } );
            gender.Options.Add( new Cms.Parameter
            {
                Name = "Female",
                Value = "Female"
            } );

            var birthday = new Cms.DatePicker
            {
                StyleClass = new List<string>
                {
                    "birthday"
                }
            };
            birthday.SetValue( Cms.DatePicker.LabelProperty, "Birthday" );
            // Birthday follows the same visible and required pattern as gender, so either field
            // can be hidden or made optional on its own.
            birthday.SetBinding( VisualElement.IsVisibleProperty, "Onboarding.PersonalInformation.IsBirthDateVisible" );
            birthday.SetBinding( Cms.DatePicker.IsRequiredProperty, "Onboarding.PersonalInformation.IsBirthDateRequired" );
            birthday.SetBinding( Cms.DatePicker.SelectedDateProperty, "Onboarding.PersonalInformation.BirthDate" );

            var fieldContainer = new Cms.FieldContainer
            {
                StyleClass = new List<string>
                {
                    "personal-information-field",
                    "spacing-24"
                }
            };
            // Row 1 of the content grid places the fields below the header in row 0.
            Grid.SetRow( fieldContainer, 1 );
            fieldContainer.SetValue( Cms.FieldContainer.FieldLayoutProperty, UI.FieldLayout.Individual );
            fieldContainer.Fields.Add( gender );
            fieldContainer.Fields.Add( birthday );

            // Both rows are auto, so the content grid is as tall as the header plus the fields.
            // The scroll view only scrolls when that total is taller than the star row.
            var content = new Grid
            {
                StyleClass = new List<string>
                {
                    "screen-content",
                    "content",
                    "gap-row-24"
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    header,
                    fieldContainer
                }
            };

            var scrollView = new Cms.ScrollView
            {
                Content = content
            };
            // Bounce is switched off so scrolling stops at the content edges.
            scrollView.SetValue( Cms.ScrollView.IsBounceEnabledProperty, false );
            // Row 0 is the outer grid's star row, so the scroll view takes all the height the
            // footer leaves free.
            Grid.SetRow( scrollView, 0 );

            var backButton = new Button
            {
                Text = "Back",
                StyleClass = new List<string>
                {
                    "btn",
                    "btn-link",
                    "back-button"
                },
                VerticalOptions = LayoutOptions.Center
            };
            backButton.SetBinding( Button.CommandProperty, "Onboarding.PersonalInformation.BackScreenCommand" );

            var nextButton = new Button
            {
                StyleClass = new List<string>
                {
                    "btn",
                    "btn-primary",
                    "next-button"
                },
                VerticalOptions = LayoutOptions.Center
            };
            // The step supplies both the caption and the command for the next button, while the
            // back button's caption stays fixed.
            nextButton.SetBinding( Button.TextProperty, "Onboarding.PersonalInformation.NextButtonText" );
            nextButton.SetBinding( Button.CommandProperty, "Onboarding.PersonalInformation.NextScreenCommand" );

            var stickyContent = new ContentView
            {
                StyleClass = new List<string>
                {
                    "sticky-content"
                },
                Content = new FlexLayout
                {
                    JustifyContent = Microsoft.Maui.Layouts.FlexJustify.SpaceBetween,
                    Children =
                    {
                        backButton,
                        nextButton
                    }
                }
            };
            // Row 1 is the outer grid's auto row, so the buttons stay pinned below the scrolling
            // region at their natural height.
            Grid.SetRow( stickyContent, 1 );

            return new KeyboardResponsiveView
            {
                Content = new Grid
                {
                    StyleClass = new List<string>
                    {
                        "screen",
                        "screen-personal-information"
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto },
                    },
                    Children =
                    {
                        scrollView,
                        stickyContent
                    }
                }
            };
        }
    }
}

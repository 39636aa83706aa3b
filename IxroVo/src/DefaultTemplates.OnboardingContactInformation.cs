/*
 * Builds, in code, the data template for the onboarding contact-information screen: a
 * keyboard-responsive root wrapping a two-row grid, with a non-bouncing scroll area of header and
 * contact fields on top and a sticky Back/Next bar below. Every changing value (header view, field
 * values, visibility, required and enabled flags, button text and commands) is bound by path under
 * Onboarding.ContactInformation, so the template keeps no state of its own and relies on the
 * binding context the created view inherits. Each run of the factory lambda builds a fresh,
 * independent view tree. The email field's return key and the Next button are bound to the same
 * next-screen command.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Views;
using ScrollView = IxroVo.Cms.ScrollView;
using TextBox = IxroVo.Cms.TextBox;

namespace IxroVo;

public partial class DefaultTemplates : global::Microsoft.Maui.Controls.ResourceDictionary {
    
    /// <summary>
    /// Only wraps a factory in a DataTemplate; no view is created until the template is
    /// instantiated, and each instantiation runs the lambda again.
    /// </summary>
    private global::Microsoft.Maui.Controls.DataTemplate CreateContactInformationTemplate() {
        global::Microsoft.Maui.Controls.DataTemplate __template = new global::Microsoft.Maui.Controls.DataTemplate(
            () => {
                var keyboardResponsiveView = new global::IxroVo.UI.Views.KeyboardResponsiveView();
                // Gives every instance its own name scope, so names registered inside one copy of
                // this screen are looked up within that copy and not shared with others.
                global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(keyboardResponsiveView, new global::Microsoft.Maui.Controls.Internals.NameScope());

                // The outer grid splits the screen: the scroll view (row 0) takes whatever height
                // the sticky bar (row 1) leaves over.
                var grid = new global::Microsoft.Maui.Controls.Grid {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "screen",
                        "screen-contact-information"
                    },
                    RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection {
                        new global::Microsoft.Maui.Controls.RowDefinition {
                            // Star row: fills the remaining height, which bounds the scroll view
                            // so its content can scroll when taller.
                            Height = new global::Microsoft.Maui.GridLength(1, global::Microsoft.Maui.GridUnitType.Star)
                        },
                        new global::Microsoft.Maui.Controls.RowDefinition {
                            // Auto row: sized to the button bar's own height.
                            Height = new global::Microsoft.Maui.GridLength(1, global::Microsoft.Maui.GridUnitType.Auto)
                        }
                    }
                };

                var header = new global::Microsoft.Maui.Controls.ContentView {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "header"
                    }
                };
                // Row 0 of the inner content grid, not of the outer grid, because the header is
                // added to the scroll view's content grid.
                header.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
                // The header's content is supplied by the binding source; if that path yields null
                // the header shows nothing.
                header.SetBinding(global::Microsoft.Maui.Controls.ContentView.ContentProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.HeaderView"));

                var mobilePhoneBox = new global::IxroVo.Cms.PhoneNumberBox {
                    StyleClass = new global::System.Collections.Generic.List<string> { "mobile-phone" },
                    AutoFocus = true
                };
                // The label is a fixed string, while visibility, required and enabled state below
                // are bound so the model can switch them per case.
                mobilePhoneBox.SetValue(global::IxroVo.Cms.PhoneNumberBox.LabelProperty, "Mobile Phone");
                // Binds the phone value through the box's own PhoneNumber property rather than a
                // text property.
                mobilePhoneBox.SetBinding(global::IxroVo.Cms.PhoneNumberBox.PhoneNumberProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.MobilePhone"));
                mobilePhoneBox.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.IsMobilePhoneVisible"));
                mobilePhoneBox.SetBinding(global::IxroVo.Cms.PhoneNumberBox.IsRequiredProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.IsMobilePhoneRequired"));
                mobilePhoneBox.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsEnabledProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.IsMobilePhoneEnabled"));

                var emailBox = new global::IxroVo.Cms.EmailBox {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "email"
                    }
                };
                emailBox.SetValue(global::IxroVo.Cms.TextBox.LabelProperty, "Email Address");
                // The email value is bound through the Entry text property, unlike the phone box.
                emailBox.SetBinding(global::Microsoft.Maui.Controls.Entry.TextProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.EmailAddress"));
                emailBox.SetBinding(global::IxroVo.Cms.TextBox.IsRequiredProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.IsEmailAddressRequired"));
                emailBox.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsEnabledProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.IsEmailAddressEnabled"));
                emailBox.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.IsEmailAddressVisible"));
                // Pressing the keyboard's return key in the email box runs the same command as the
                // Next button, so the screen can be submitted from the keyboard.
                emailBox.SetBinding(global::Microsoft.Maui.Controls.Entry.ReturnCommandProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.NextScreenCommand"));
                emailBox.Behaviors.Add(new global::IxroVo.UI.Behaviors.FocusBehavior());

                var fieldContainer = new global::IxroVo.Cms.FieldContainer {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "contact-information-field"
                    }
                };
                // Row 1 of the inner grid places the fields below the header; both inner rows are
                // Auto, so the content grid grows with its children.
                fieldContainer.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                fieldContainer.SetValue(global::IxroVo.Cms.FieldContainer.FieldLayoutProperty, global::IxroVo.UI.FieldLayout.Individual);
                // Insertion order sets field order: mobile phone first, then email.
                fieldContainer.Fields.Add(mobilePhoneBox);
                fieldContainer.Fields.Add(emailBox);

                // No Grid.Row is set on the scroll view, so it takes the default row 0, the
                // star-sized row, and does not overlap the button bar.
                grid.Children.Add(
                    new global::IxroVo.Cms.ScrollView {
                        IsBounceEnabled = false,
                        Content = new global::Microsoft.Maui.Controls.Grid {
                            StyleClass = new global::System.Collections.Generic.List<string> {
                                "screen-content",
                                "content",
                                "gap-row-24"
                            },
                            RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection {
                                new global::Microsoft.Maui.Controls.RowDefinition {
                                    Height = new global::Microsoft.Maui.GridLength(1, global::Microsoft.Maui.GridUnitType.Auto)
                                },
                                new global::Microsoft.Maui.Controls.RowDefinition {
                                    Height = new global::Microsoft.Maui.GridLength(1, global::Microsoft.Maui.GridUnitType.Auto)
                                }
                            },
                            Children = {
                                header,
                                fieldContainer
                            }
                        }
                    }
                );

                // Back has fixed text, while Next's text is bound below so the model can change
                // its caption.
                var backButton = new global::Microsoft.Maui.Controls.Button {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "btn",
                        "btn-link",
                        "back-button"
                    },
                    Text = "Back",
                    VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center
                };
                // Back and Next each bind their own command path, so navigation decisions stay in
                // the bound model.
                backButton.SetBinding(global::Microsoft.Maui.Controls.Button.CommandProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.BackScreenCommand"));

                var nextButton = new global::Microsoft.Maui.Controls.Button {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "btn",
                        "btn-primary",
                        "next-button"
                    },
                    VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center
                };
                nextButton.SetBinding(global::Microsoft.Maui.Controls.Button.TextProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.NextButtonText"));
                nextButton.SetBinding(global::Microsoft.Maui.Controls.Button.CommandProperty, new global::Microsoft.Maui.Controls.Binding("Onboarding.ContactInformation.NextScreenCommand"));

                var stickyContent = new global::Microsoft.Maui.Controls.ContentView {
                    StyleClass = new global::System.Collections.Generic.List<string> {
                        "sticky-content"
                    },
                    Content = new global::Microsoft.Maui.Controls.FlexLayout {
                        // With the default row direction, SpaceBetween pushes Back to the start
                        // edge and Next to the end edge of the bar.
                        JustifyContent = global::Microsoft.Maui.Layouts.FlexJustify.SpaceBetween,
                        Children = {
                            backButton,
                            nextButton
                        }
                    }
                };
                // Row 1 of the outer grid keeps the buttons outside the scroll view, so they stay
                // in place while the fields scroll.
                stickyContent.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);

                grid.Children.Add(stickyContent);

                // The grid is set as content only after both rows are filled, so the root receives
                // the finished tree.
                keyboardResponsiveView.Content = grid;

                // This object is the root that each instantiation of the template produces.
                return keyboardResponsiveView;
            }
        );

        // Returns the template itself; callers get views only by instantiating it.
        return __template;
    }
}

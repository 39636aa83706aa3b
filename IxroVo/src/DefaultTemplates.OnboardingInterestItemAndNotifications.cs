/*
 * Builds, in code, the control trees for two data templates: a single row of an interests list and
 * a whole onboarding notifications screen. Each LoadDataTemplate first creates its Binding
 * objects, then creates the controls, attaches bindings and grid positions, adds each child to its
 * parent, and returns the root Grid. The bindings hold only paths, so their values come from
 * whatever BindingContext the returned tree receives later. The interest row reads Title,
 * IsInterested and IsLast from its item. The notifications screen reads everything under
 * Onboarding.Notifications. Each call builds new objects, so no controls are shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Xaml;

namespace IxroVo {
    public partial class DefaultTemplates : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        private sealed partial class InterestsScreenTemplate
        {
            internal sealed partial class InterestItemTemplate
            {
                /// <summary>
                /// Returns a new row for each call. The title and the switch share row 0, and a
                /// divider sits in row 1 beneath both of them.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    global::Microsoft.Maui.Controls.Binding __Binding_1 = new global::Microsoft.Maui.Controls.Binding("Title");
                    global::Microsoft.Maui.Controls.Binding __Binding_2 = new global::Microsoft.Maui.Controls.Binding("IsInterested");
                    // The converter is created here and used only by the IsLast binding. The
                    // divider's visibility therefore follows the converter's output, not the raw
                    // IsLast value.
                    global::IxroVo.Utilities.InverseBooleanConverter __InverseBooleanConverter_1 = new global::IxroVo.Utilities.InverseBooleanConverter();
                    global::Microsoft.Maui.Controls.Binding __Binding_3 = new global::Microsoft.Maui.Controls.Binding("IsLast") {Converter = __InverseBooleanConverter_1};
                    global::Microsoft.Maui.Controls.Grid __Grid_1 = new global::Microsoft.Maui.Controls.Grid();
                    {
                        // The title's star column takes whatever width the auto-sized columns
                        // leave, so the title gives way before the switch does.
                        __Grid_1.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection{new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Auto)};
                        // Both rows are auto-sized, so the row is as tall as the label or switch
                        // plus the divider and its margin classes. The label and switch don't set
                        // Grid.Row, so they fall into row 0.
                        __Grid_1.RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection{new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)};
                        global::Microsoft.Maui.Controls.Label __Label_1 = new global::Microsoft.Maui.Controls.Label();
                        __Label_1.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, __Binding_1);
                        // Each StyleClass entry is matched against styles declared with that class
                        // name. Assigning a new list replaces any classes the label had before.
                        __Label_1.StyleClass = new global::System.Collections.Generic.List<string>(5){"h3", "interest-item-title", "body", "bold", "text-interface-stronger"};
                        __Label_1.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                        // Grid.Column is an attached property, so it is set through SetValue
                        // because Label has no such property of its own.
                        __Label_1.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
                        __Grid_1.Children.Add(__Label_1);
                        global::Microsoft.Maui.Controls.Switch __Switch_1 = new global::Microsoft.Maui.Controls.Switch() {OnColor = global::Microsoft.Maui.Graphics.Colors.LightGreen};
                        // Switch.IsToggled binds two-way by default, so flipping the switch writes
                        // back into the item's IsInterested, not just displays it.
                        __Switch_1.SetBinding(global::Microsoft.Maui.Controls.Switch.IsToggledProperty, __Binding_2);
                        __Switch_1.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                        __Switch_1.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
                        __Grid_1.Children.Add(__Switch_1);
                        global::IxroVo.Cms.Divider __Divider_1 = new global::IxroVo.Cms.Divider();
                        __Divider_1.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, __Binding_3);
                        __Divider_1.StyleClass = new global::System.Collections.Generic.List<string>(1){"my-8"};
                        __Divider_1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                        // Spanning two columns places the divider under both the title and the
                        // switch.
                        __Divider_1.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnSpanProperty, 2);
                        __Grid_1.Children.Add(__Divider_1);
                    }
                    return __Grid_1;
                }
            }
        }

        /// <summary>
        /// Builds a complete onboarding screen. A scrollable body holds the bound header and an
        /// enable button, and a footer row below it holds Back and Next.
        /// </summary>
        private sealed class NotificationsScreenTemplate
        {
            public NotificationsScreenTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                // Every path begins at Onboarding.Notifications, so the BindingContext must expose
                // an Onboarding object with a Notifications member. If any step of a path resolves
                // to null, that target keeps its default, for example a button with no Command.
                global::Microsoft.Maui.Controls.Binding __Binding_1 = new global::Microsoft.Maui.Controls.Binding("Onboarding.Notifications.HeaderView");
                global::Microsoft.Maui.Controls.Binding __Binding_2 = new global::Microsoft.Maui.Controls.Binding("Onboarding.Notifications.EnableNotificationsCommand");
                global::Microsoft.Maui.Controls.Binding __Binding_3 = new global::Microsoft.Maui.Controls.Binding("Onboarding.Notifications.BackScreenCommand");
                global::Microsoft.Maui.Controls.Binding __Binding_4 = new global::Microsoft.Maui.Controls.Binding("Onboarding.Notifications.IsBackButtonVisible");
                global::Microsoft.Maui.Controls.Binding __Binding_5 = new global::Microsoft.Maui.Controls.Binding("Onboarding.Notifications.NextButtonText");
                global::Microsoft.Maui.Controls.Binding __Binding_6 = new global::Microsoft.Maui.Controls.Binding("Onboarding.Notifications.NextScreenCommand");
                // Row 0 is star-sized and row 1 is auto-sized. The footer therefore keeps its
                // natural height, the scroll area gets the remaining height, and the footer stays
                // on screen while the content scrolls.
                global::Microsoft.Maui.Controls.Grid __Grid_8 = new global::Microsoft.Maui.Controls.Grid() {StyleClass = new global::System.Collections.Generic.List<string>(2){"screen", "screen-notifications"}, RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection{new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)}};
                {
                    global::IxroVo.Cms.ScrollView __ScrollView_1 = new global::IxroVo.Cms.ScrollView();
                    // Bounce is set through the bindable property of the IxroVo.Cms ScrollView
                    // rather than a plain CLR property.
                    __ScrollView_1.SetValue(global::IxroVo.Cms.ScrollView.IsBounceEnabledProperty, false);
                    {
                        global::Microsoft.Maui.Controls.Grid __Grid_9 = new global::Microsoft.Maui.Controls.Grid() {StyleClass = new global::System.Collections.Generic.List<string>(2){"screen-content", "gap-row-24"}, RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection{new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)}};
                        {
                            global::Microsoft.Maui.Controls.ContentView __ContentView_1 = new global::Microsoft.Maui.Controls.ContentView() {StyleClass = new global::System.Collections.Generic.List<string>(1){"header"}};
                            // The header's content is whatever view object HeaderView supplies. It
                            // is bound rather than declared, so the view model decides what
                            // appears above the button.
                            __ContentView_1.SetBinding(global::Microsoft.Maui.Controls.ContentView.ContentProperty, __Binding_1);
                            __ContentView_1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
                            __Grid_9.Children.Add(__ContentView_1);
                            // This label is fixed text, unlike the Next button, whose text is
                            // bound.
                            global::Microsoft.Maui.Controls.Button __Button_1 = new global::Microsoft.Maui.Controls.Button() {Text = "Enable Notifications", StyleClass = new global::System.Collections.Generic.List<string>(3){"btn", "btn-primary", "enable-notifications-button"}};
                            __Button_1.SetBinding(global::Microsoft.Maui.Controls.Button.CommandProperty, __Binding_2);
                            __Button_1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                            __Grid_9.Children.Add(__Button_1);
                        }
                        // The inner grid becomes the scroll view's only content, so the header and
                        // the enable button scroll together.
                        __ScrollView_1.Content = __Grid_9;
                    }
                    __Grid_8.Children.Add(__ScrollView_1);
                    global::Microsoft.Maui.Controls.ContentView __ContentView_2 = new global::Microsoft.Maui.Controls.ContentView() {StyleClass = new global::System.Collections.Generic.List<string>(1){"sticky-content"}};
                    // Row 1 of the outer grid is the auto-sized footer row, outside the scroll
                    // view.
                    __ContentView_2.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                    {
                        global::Microsoft.Maui.Controls.FlexLayout __FlexLayout_1 = new global::Microsoft.Maui.Controls.FlexLayout();
                        // SpaceBetween pushes the first child to the start edge and the last child
                        // to the end edge. With both buttons shown, Back sits at the start and
                        // Next at the end.
                        __FlexLayout_1.SetValue(global::Microsoft.Maui.Controls.FlexLayout.JustifyContentProperty, global::Microsoft.Maui.Layouts.FlexJustify.SpaceBetween);
                        {
                            global::Microsoft.Maui.Controls.Button __Button_2 = new global::Microsoft.Maui.Controls.Button() {Text = "Back", StyleClass = new global::System.Collections.Generic.List<string>(3){"btn", "btn-link", "back-button"}};
                            __Button_2.SetBinding(global::Microsoft.Maui.Controls.Button.CommandProperty, __Binding_3);
                            // Visibility is driven by IsBackButtonVisible, so the view model can
                            // hide Back on screens where going back isn't offered, while its
                            // Command binding stays in place.
                            __Button_2.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, __Binding_4);
                            __Button_2.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                            __FlexLayout_1.Children.Add(__Button_2);
                            global::Microsoft.Maui.Controls.Button __Button_3 = new global::Microsoft.Maui.Controls.Button();
                            // The Next label comes from NextButtonText, so it changes whenever the
                            // view model reports a change to that property.
                            __Button_3.SetBinding(global::Microsoft.Maui.Controls.Button.TextProperty, __Binding_5);
                            __Button_3.StyleClass = new global::System.Collections.Generic.List<string>(3){"btn", "btn-primary", "next-button"};
                            __Button_3.SetBinding(global::Microsoft.Maui.Controls.Button.CommandProperty, __Binding_6);
                            __Button_3.VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center;
                            __FlexLayout_1.Children.Add(__Button_3);
                        }
                        __ContentView_2.Content = __FlexLayout_1;
                    }
                    __Grid_8.Children.Add(__ContentView_2);
                }
                // The outer grid is the template root. Its BindingContext, set by the consumer of
                // the template, feeds all six bindings above.
                return __Grid_8;
            }
        }
    }
}

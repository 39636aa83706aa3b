/*
 * Builds the onboarding interests screen in code as a two-row grid. The top row holds a scroll
 * view with a header and a bordered list of topic areas, and the bottom row holds a sticky bar
 * with Back and Next buttons. Every binding path starts with Onboarding.Interests, so each path
 * resolves against whatever binding context the returned grid inherits. The topic-area rows come
 * from a DataTemplate whose loader is a TopicAreaItemTemplate instance. That instance must be
 * filled with name scopes, the chain of enclosing elements and the root dictionary before its
 * LoadDataTemplate is handed to the template.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;

namespace IxroVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("DefaultTemplates.xaml")]
    public partial class DefaultTemplates : ResourceDictionary
    {
        private sealed partial class InterestsScreenTemplate
        {
            /// <summary>
            /// Each call creates a new element tree with its own NameScope, so two screens built
            /// from this template share no elements or registered names. The method returns the
            /// outer grid as an object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // This scope becomes the name scope of the whole screen once it is attached to the
                // outer grid below, and it is also passed down to the topic-area items.
                var screenScope = new NameScope();

                // Row 0 is star-sized, so the scroll view takes the leftover height. Row 1 is
                // auto-sized, so the sticky button bar keeps its natural height at the bottom.
                var screenGrid = new Grid
                {
                    StyleClass = new List<string> { "screen", "screen-interests" },
                    RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) }
                };
                // The scope is attached to the root grid, so descendants of this tree find their
                // names here rather than in an outer page's scope.
                NameScope.SetNameScope(screenGrid, screenScope);

                // The scroll view is never given a row, so it stays in the default row 0, the star
                // row.
                var scrollView = new Cms.ScrollView();
                // Bounce is turned off before any content is assigned.
                scrollView.SetValue(Cms.ScrollView.IsBounceEnabledProperty, false);

                // The inner grid stacks the header and the topic-area border in two auto rows
                // inside the scroll view, so both scroll together.
                var contentGrid = new Grid
                {
                    StyleClass = new List<string> { "screen-content", "gap-row-24" },
                    RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) }
                };

                var header = new ContentView
                {
                    StyleClass = new List<string> { "header" }
                };
                // The header's content is a view taken from the binding context, not built here,
                // so this screen shows whatever view the bound object supplies.
                header.SetBinding(ContentView.ContentProperty, new Binding("Onboarding.Interests.HeaderView"));
                Grid.SetRow(header, 0);
                contentGrid.Children.Add(header);

                // This border wraps the topic-area list. It takes row 1 of the inner grid, below
                // the header.
                var topicAreaBorder = new Cms.StyledBorder
                {
                    StyleClass = new List<string> { "bg-interface-softest", "border", "border-interface-soft", "rounded", "p-16" }
                };
                Grid.SetRow(topicAreaBorder, 1);

                var topicAreaLayout = new VerticalStackLayout
                {
                    StyleClass = new List<string> { "content", "topic-areas" }
                };
                // BindableLayout adds one child per item of the bound collection, each built from
                // the item template assigned further down. Until the binding resolves, the layout
                // stays empty.
                topicAreaLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Onboarding.Interests.TopicAreas"));

                var topicAreaTemplate = new DataTemplate();
                // The first 23 scopes are passed through from this template's own fields. The
                // remaining 39 all point to the scope just created for this screen, so names
                // registered from inside an item resolve against this screen.
                var topicAreaScope = new TopicAreaItemTemplate
                {
                    _scope0 = _scope0,
                    _scope1 = _scope1,
                    _scope2 = _scope2,
                    _scope3 = _scope3,
                    _scope4 = _scope4,
                    _scope5 = _scope5,
                    _scope6 = _scope6,
                    _scope7 = _scope7,
                    _scope8 = _scope8,
                    _scope9 = _scope9,
                    _scope10 = _scope10,
                    _scope11 = _scope11,
                    _scope12 = _scope12,
                    _scope13 = _scope13,
                    _scope14 = _scope14,
                    _scope15 = _scope15,
                    _scope16 = _scope16,
                    _scope17 = _scope17,
                    _scope18 = _scope18,
                    _scope19 = _scope19,
                    _scope20 = _scope20,
                    _scope21 = _scope21,
                    _scope22 = _scope22,
                    _scope23 = screenScope,
                    _scope24 = screenScope,
                    _scope25 = screenScope,
                    _scope26 = screenScope,
                    _scope27 = screenScope,
                    _scope28 = screenScope,
                    _scope29 = screenScope,
                    _scope30 = screenScope,
                    _scope31 = screenScope,
                    _scope32 = screenScope,
                    _scope33 = screenScope,
                    _scope34 = screenScope,
                    _scope35 = screenScope,
                    _scope36 = screenScope,
                    _scope37 = screenScope,
                    _scope38 = screenScope,
                    _scope39 = screenScope,
                    _scope40 = screenScope,
                    _scope41 = screenScope,
                    _scope42 = screenScope,
                    _scope43 = screenScope,
                    _scope44 = screenScope,
                    _scope45 = screenScope,
                    _scope46 = screenScope,
                    _scope47 = screenScope,
                    _scope48 = screenScope,
                    _scope49 = screenScope,
                    _scope50 = screenScope,
                    _scope51 = screenScope,
                    _scope52 = screenScope,
                    _scope53 = screenScope,
                    _scope54 = screenScope,
                    _scope55 = screenScope,
                    _scope56 = screenScope,
                    _scope57 = screenScope,
                    _scope58 = screenScope,
                    _scope59 = screenScope,
                    _scope60 = screenScope,
                    _scope61 = screenScope
                };

                // This prepends the six new ancestors to the inherited chain, ordered from the
                // innermost element outward. For example, an inherited array of length 3 gives a
                // new array of length 9: indices 0 to 5 hold the template, list layout, border,
                // inner grid, scroll view and outer grid, and indices 6 to 8 hold the old values
                // in their original order.
                var itemParentValues = new object[parentValues.Length + 6];
                Array.Copy(parentValues, 0, itemParentValues, 6, parentValues.Length);
                itemParentValues[0] = topicAreaTemplate;
                itemParentValues[1] = topicAreaLayout;
                itemParentValues[2] = topicAreaBorder;
                itemParentValues[3] = contentGrid;
                itemParentValues[4] = scrollView;
                itemParentValues[5] = screenGrid;
                // The item loader must receive its ancestor chain and root before the template can
                // call it. The chain's order matches the nesting, so it must be kept if the tree
                // is reshaped.
                topicAreaScope.parentValues = itemParentValues;
                topicAreaScope.root = root;

                // The delegate is bound to this one configured instance, so every topic-area row
                // built for this screen shares the same scopes and ancestor chain.
                topicAreaTemplate.LoadTemplate = topicAreaScope.LoadDataTemplate;
                // The template is set after the loader is wired, so any item the layout creates
                // from it can already call a fully prepared loader.
                topicAreaLayout.SetValue(BindableLayout.ItemTemplateProperty, topicAreaTemplate);

                // The list becomes the border's content, and the border fills row 1 of the inner
                // grid.
                topicAreaBorder.SetValue(Border.ContentProperty, topicAreaLayout);
                contentGrid.Children.Add(topicAreaBorder);

                scrollView.Content = contentGrid;
                screenGrid.Children.Add(scrollView);

                // This view sits in row 1 of the outer grid, outside the scroll view, so the
                // buttons stay visible while the topics scroll.
                var stickyContent = new ContentView
                {
                    StyleClass = new List<string> { "sticky-content" }
                };
                Grid.SetRow(stickyContent, 1);

                // With exactly two children, SpaceBetween pushes Back to the start edge and Next
                // to the end edge.
                var buttonLayout = new FlexLayout
                {
                    JustifyContent = FlexJustify.SpaceBetween
                };

                // The Back label is fixed text, while the Next label is bound and can change with
                // the bound object.
                var backButton = new Button
                {
                    Text = "Back",
                    StyleClass = new List<string> { "btn", "btn-link", "back-button" }
                };
                backButton.SetBinding(Button.CommandProperty, new Binding("Onboarding.Interests.BackScreenCommand"));
                // Both buttons are centred vertically, so buttons of different heights line up in
                // the flex row.
                backButton.VerticalOptions = LayoutOptions.Center;
                buttonLayout.Children.Add(backButton);

                var nextButton = new Button();
                nextButton.SetBinding(Button.TextProperty, new Binding("Onboarding.Interests.NextButtonText"));
                nextButton.StyleClass = new List<string> { "btn", "btn-primary", "next-button" };
                // The two commands come from the binding context, so this screen only displays the
                // buttons and leaves navigation to the bound object.
                nextButton.SetBinding(Button.CommandProperty, new Binding("Onboarding.Interests.NextScreenCommand"));
                nextButton.VerticalOptions = LayoutOptions.Center;
                buttonLayout.Children.Add(nextButton);

                stickyContent.Content = buttonLayout;
                screenGrid.Children.Add(stickyContent);

                // The outer grid carries the name scope and all children, so returning it hands
                // over the whole screen.
                return screenGrid;
            }

            internal sealed partial class TopicAreaItemTemplate
            {
                /// <summary>
                /// This is the ancestor chain from the innermost element outward. It is filled in
                /// by the screen template before the loader is used.
                /// </summary>
                internal object[] parentValues;
                /// <summary>
                /// This is the resource dictionary that owns these templates. The screen template
                /// passes it down unchanged.
                /// </summary>
                internal DefaultTemplates root;
                /// <summary>
                /// Scopes 0 to 22 are copied from the screen template's own fields of the same
                /// names, so they reach outward past this screen.
                /// </summary>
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
                /// Scopes 23 to 61 are all set to the screen's own scope, so these 39 fields refer
                /// to one and the same NameScope.
                /// </summary>
                internal NameScope _scope23;
                internal NameScope _scope24;
                internal NameScope _scope25;
                internal NameScope _scope26;
                internal NameScope _scope27;
                internal NameScope _scope28;
                internal NameScope _scope29;
                internal NameScope _scope30;
                internal NameScope _scope31;
                internal NameScope _scope32;
                internal NameScope _scope33;
                internal NameScope _scope34;
                internal NameScope _scope35;
                internal NameScope _scope36;
                internal NameScope _scope37;
                internal NameScope _scope38;
                internal NameScope _scope39;
                internal NameScope _scope40;
                internal NameScope _scope41;
                internal NameScope _scope42;
                internal NameScope _scope43;
                internal NameScope _scope44;
                internal NameScope _scope45;
                internal NameScope _scope46;
                internal NameScope _scope47;
                internal NameScope _scope48;
                internal NameScope _scope49;
                internal NameScope _scope50;
                internal NameScope _scope51;
                internal NameScope _scope52;
                internal NameScope _scope53;
                internal NameScope _scope54;
                internal NameScope _scope55;
                internal NameScope _scope56;
                internal NameScope _scope57;
                internal NameScope _scope58;
                internal NameScope _scope59;
                internal NameScope _scope60;
                internal NameScope _scope61;
            }
        }
    }
}

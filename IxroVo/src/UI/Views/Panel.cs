/*
 * Renders a list of PanelItem view models as a card of tappable rows with an optional title, built
 * entirely in code rather than markup. The visual tree is built when the control gets a parent,
 * and rebuilt whenever a new Items list is assigned while attached. A settings check picks between
 * a modern layout (title label plus a bordered card of grid rows) and a legacy layout (nested
 * styled frames with flex rows). Each row comes from a DataTemplate chosen per item, so the last
 * or only row omits its divider. Rows bind to PanelItem properties by name: Name and Value labels,
 * a CanEdit-driven chevron and enablement, and separate tap commands for the whole row and for the
 * value label.
 */
using Microsoft.Maui.Layouts;

using IxroVo.ExtensionMethods;

using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IxroVo.UI.Views
{
    internal class Panel : ContentView
    {
        /// <summary>
        /// The default value creator gives each Panel its own empty list instead of one list shared
        /// by every instance. The change callback fires only when the Items reference is replaced.
        /// A List does not raise collection-change notifications, so adding to or removing from the
        /// existing list neither rebuilds the panel nor updates the rows.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create( "Items", typeof( List<PanelItem> ), typeof( Panel ), null, BindingMode.OneWay, null, propertyChanged: ResetViewLayout, defaultValueCreator: ( b ) => { return new List<PanelItem>(); } );

        /// <summary>
        /// Gets or sets the list of items that should be displayed in the panel.
        /// </summary>
        /// <value>
        /// The list of items that should be displayed in the panel.
        /// </value>
        public List<PanelItem> Items
        {
            get { return ( List<PanelItem> ) GetValue( ItemsProperty ); }
            set { SetValue( ItemsProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        /// <value>
        /// The title text.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Resets the view layout.
        /// </summary>
        /// <param name="bindable">The bindable.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void ResetViewLayout( BindableObject bindable, object oldValue, object newValue )
        {
            // Rebuilding is skipped while the panel has no parent, because OnParentSet builds the
            // view once it is attached; this avoids building the tree twice when Items is set
            // before the panel is placed in a layout.
            if ( ( ( Panel ) bindable ).Parent != null )
            {
                ( ( Panel ) bindable ).SetupView();
            }
        }

        /// <summary>
        /// manage any post init after the element has been added to the layout.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null parent means the panel was removed; the existing Content is left in place and
            // nothing is rebuilt.
            if ( Parent != null )
            {
                SetupView();
            }
        }

        /// <summary>
        /// Each call discards the previous visual tree by assigning a brand-new Content, so any
        /// state held in the old row controls is lost.
        /// </summary>
        private void SetupView()
        {
            var localSettings = Models.LocalSettingService.GetCurrentSettings();
            var version = AppState.Current.RockServerVersion;

            if ( Utilities.ApplicationDetails.UseLegacyStyleMode() )
            {
                Content = GetLegacyPanelView();
            }
            else
            {
                // Title and card are stacked vertically with the spacing-8 class, and the title is
                // added first so it appears above the card.
                var panelLayout = new StackLayout().AddCssClass( "spacing-8" );

                if ( Title.IsNotNullOrWhiteSpace() )
                {
                    panelLayout.Add( GetPanelTitleView() );
                }

                panelLayout.Add( GetPanelView() );

                Content = panelLayout;
            }
        }


        #region Modern Style

        private IView GetPanelTitleView()
        {
            return new Label()
            {
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Title
            }.AddCssClass( "title2 text-interface-stronger bold" );
        }

        private IView GetPanelView()
        {
            var panelView = new StyledBorderView()
                .StyleDefaultCard( false );

            var itemsLayout = new StackLayout();
            // The layout is bound to the list instance current at build time; BindableLayout
            // creates one row per item and sets that item as the row's BindingContext, which is
            // what the property-name bindings below resolve against.
            BindableLayout.SetItemsSource( itemsLayout, Items );

            // The general template builds rows with a divider underneath, while the single-item
            // and last-item templates build rows without one. Each DataTemplate calls GetItemView
            // afresh, so every row gets its own controls.
            BindableLayout.SetItemTemplateSelector(  itemsLayout, new Utilities.IndexTemplateSelector()
            {
                ItemTemplate = new DataTemplate( () => GetItemView( isLast: false ) ),
                SingleItemTemplate = new DataTemplate( () => GetItemView( isLast: true ) ),
                LastItemTemplate = new DataTemplate( () => GetItemView( isLast: true ) )
            } );

            panelView.Content = itemsLayout;

            return panelView;
        }

        private IView GetItemView( bool isLast )
        {
            // Two by two grid: row 0 holds the text stack in the star-width column and the chevron
            // in the auto-width column; row 1 holds the optional divider.
            var item = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto ),
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto ),
                }
            };

            item.Add( new VerticalStackLayout
            {
                GetNameLabel(),
                GetValueLabel()
            }, 0, 0 );

            item.Add( GetChevron(), 1, 0 );

            // The divider spans both columns so it runs under the chevron as well as the text.
            if ( !isLast )
            {
                var divider = GetDivider();
                item.Add( divider, 0, 1 );
                Grid.SetColumnSpan( divider, 2 );
            }

            // The whole-row tap uses ItemSelectedCommand, separate from the value label's own tap,
            // which uses ValueSelectedCommand.
            var itemTapRecognizer = new TapGestureRecognizer();
            itemTapRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, "ItemSelectedCommand", BindingMode.OneTime );
            itemTapRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "ItemSelectedCommandParameter", BindingMode.OneTime );
            // IsEnabled reads CanEdit one time per binding context, while the chevron's visibility
            // uses the default mode and follows later changes. Toggling CanEdit on a live item
            // therefore updates the chevron but not the row's enabled state.
            item.SetBinding( VisualElement.IsEnabledProperty, "CanEdit", BindingMode.OneTime );
            item.GestureRecognizers.Add( itemTapRecognizer );

            return item;
        }

        private View GetNameLabel()
        {
            var nameLabel = new Label
            {
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            }.AddCssClass( "footnote text-interface-strong" );
            // Default-mode binding, so renaming a PanelItem updates the label in place without a
            // rebuild.
            nameLabel.SetBinding( Label.TextProperty, "Name" );

            return nameLabel;
        }

        private View GetValueLabel()
        {
            var valueLabel = new Label
            {
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Start
            }.AddCssClass( "body text-interface-stronger" );
            valueLabel.SetBinding( Label.TextProperty, "Value" );

            // This recognizer sits on the value label itself, giving the value its own tap action
            // distinct from the row's ItemSelectedCommand.
            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, "ValueSelectedCommand", BindingMode.OneTime );
            tapRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "ValueSelectedCommandParameter", BindingMode.OneTime );
            valueLabel.GestureRecognizers.Add( tapRecognizer );

            var addStyledClasses = new IxroVo.UI.Behaviors.AddCssClassWhenTrue
            {
                ClassName = "text-interface-strong",
            };
            // The single inner binding turns Value into a bool that is true when the value is
            // null, whitespace, "None" or "Unlisted". For example, "None" gives true and "Blue"
            // gives false. That bool passes through the multi converter, and the result drives the
            // behavior's Value, which is tied to the text-interface-strong class.
            var multiBinding = new MultiBinding
            {
                Bindings = new Collection<BindingBase>
                    {
                        new Binding( "Value", converter: new Utilities.CustomValueConverter<string,bool>( s => s.IsNullOrWhiteSpace() || s == "None" || s == "Unlisted" ) )
                    },
                Converter = new Utilities.AnyTrueMultiConverter()
            };

            addStyledClasses.SetBinding( IxroVo.UI.Behaviors.AddCssClassWhenTrue.ValueProperty, multiBinding );

            valueLabel.Behaviors.Add( addStyledClasses );


            return valueLabel;
        }

        /// <summary>
        /// Built fresh for every row; it is centered vertically so it lines up with the two-line
        /// name and value stack beside it.
        /// </summary>
        private View GetChevron()
        {
            var chevron = new IxroVo.Cms.Icon
            {
                IconClass = "chevron-right",
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            // Shown only while the item's CanEdit is true; because the binding uses the default
            // mode, the chevron follows later changes to CanEdit.
            chevron.SetBinding( VisualElement.IsVisibleProperty, "CanEdit" );

            return chevron;
        }

        private View GetDivider()
        {
            // A 1-unit-high box serves as the separator line; its color and vertical margin come
            // from the CSS classes.
            return new BoxView
            {
                HeightRequest = 1
            }.AddCssClass( "text-interface-soft my-8" );
        }

        #endregion Modern Style

        #region Legacy Style

        private View GetLegacyPanelView()
        {
            // This class is applied to the Panel itself, not to the returned view.
            this.AddCssClass( "block-panel" );
            var panelView = new StackLayout().AddCssClass( "panel-layout" );

            var itemsFrame = new StyledBorderView
            {
                Padding = 0,
            }.AddCssClass( "items-frame" );

            var itemsLayout = new StackLayout().AddCssClass( "items-layout" );
            BindableLayout.SetItemsSource( itemsLayout, Items );
            // Same per-item template choice as the modern layout: only the general template adds a
            // divider, so the last or only row has none.
            BindableLayout.SetItemTemplateSelector( itemsLayout, new Utilities.IndexTemplateSelector()
            {
                ItemTemplate = new DataTemplate( () => GetLegacyItemView( isLast: false ) ),
                SingleItemTemplate = new DataTemplate( () => GetLegacyItemView( isLast: true ) ),
                LastItemTemplate = new DataTemplate( () => GetLegacyItemView( isLast: true ) )
            } );

            itemsFrame.Content = itemsLayout;

            if ( Title.IsNotNullOrWhiteSpace() )
            {
                var titleLabel = new Label
                {
                    Text = Title
                }.AddCssClass( "h3 block-panel-title" );

                // The title is added to the stack before the items frame, so it is displayed above
                // the items even though the frame was built first.
                panelView.Children.Add( titleLabel );
            }

            panelView.Children.Add( itemsFrame );

            return panelView;
        }

        /// <summary>
        /// Nesting is frame, padded stack, flex row, then name and value stack plus chevron. The
        /// optional divider goes in the padded stack below the flex row, not inside it.
        /// </summary>
        private View GetLegacyItemView( bool isLast )
        {
            var itemFrame = new StyledBorderView().AddCssClass( "item-frame" );

            var itemLayout = new StackLayout
            {
                Spacing = 0
            }.AddCssClass( "item-layout px-8" );

            itemFrame.Content = itemLayout;

            // SpaceBetween pushes the name and value block to the left edge and the chevron to the
            // right edge.
            var flexLayout = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceBetween,
                AlignContent = FlexAlignContent.Center,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "item-flex-layout" );

            itemLayout.Children.Add( flexLayout );

            var nameAndValueLayout = new StackLayout
            {
                Spacing = 0
            }.AddCssClass( "name-and-value-layout" );
            flexLayout.Children.Add( nameAndValueLayout );

            var nameLabel = new Label().AddCssClass( "text-sm text-gray-600 block-panel-name-label" );
            nameLabel.SetBinding( Label.TextProperty, "Name" );

            nameAndValueLayout.Children.Add( nameLabel );

            // The value and its AppendText sit side by side, 4 units apart.
            var valueAndAppendTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4
            }.AddCssClass( "value-and-append-text" );
            nameAndValueLayout.Children.Add( valueAndAppendTextLayout );

            var valueLabel = new Label().AddCssClass( $"item-value" );
            valueAndAppendTextLayout.Children.Add( valueLabel );
            valueLabel.SetBinding( Label.TextProperty, "Value" );

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, "ValueSelectedCommand", BindingMode.OneTime );
            tapRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "ValueSelectedCommandParameter", BindingMode.OneTime );
            valueLabel.GestureRecognizers.Add( tapRecognizer );

            var addStyledClasses = new IxroVo.UI.Behaviors.AddCssClassWhenTrue {
                ClassName = "value-action-item",
            };
            // Two inputs feed the all-true converter: whether ValueSelectedCommand is non-null,
            // and whether Value is meaningful (not empty, "None" or "Unlisted"). For example, a
            // command with Value "Blue" yields true for both inputs, while the same command with
            // Value "None" yields false for the second.
            var multiBinding = new MultiBinding
            {
                Bindings = new Collection<BindingBase> { 
                        new Binding( "ValueSelectedCommand", converter: new Utilities.CustomValueConverter<ICommand,bool>( c => c != null ) ),
                        new Binding( "Value", converter: new Utilities.CustomValueConverter<string,bool>( s => s.IsNotNullOrWhiteSpace() && s != "None" && s != "Unlisted" ) ),
                },
                Converter = new Utilities.AllTrueMultiConverter()
            };

            addStyledClasses.SetBinding( IxroVo.UI.Behaviors.AddCssClassWhenTrue.ValueProperty, multiBinding );
            valueLabel.Behaviors.Add( addStyledClasses );

            var addNoActionClasses = new IxroVo.UI.Behaviors.AddCssClassWhenTrue
            {
                ClassName = "value-no-action-item",
            };
            // This lambda is the exact negation of the Value test above. For any given Value, the
            // string check here and the one feeding value-action-item always give opposite
            // results.
            var multiBinding2 = new MultiBinding
            {
                Bindings = new Collection<BindingBase> {
                        new Binding( "Value", converter: new Utilities.CustomValueConverter<string,bool>( s => s.IsNullOrWhiteSpace() || s == "None" || s == "Unlisted" ) )
                    },
                Converter = new Utilities.AnyTrueMultiConverter()
            };

            addNoActionClasses.SetBinding( IxroVo.UI.Behaviors.AddCssClassWhenTrue.ValueProperty, multiBinding2 );
            valueLabel.Behaviors.Add( addNoActionClasses );

            // Bottom alignment keeps the appended text on the value's baseline side when the two
            // labels differ in size.
            var appendTextLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.End
            }.AddCssClass( "text-gray-600 block-panel-name-label" );
            appendTextLabel.SetBinding( Label.TextProperty, "AppendText" );

            valueAndAppendTextLayout.Children.Add( appendTextLabel );

            var itemTapRecognizer = new TapGestureRecognizer();
            itemTapRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, "ItemSelectedCommand", BindingMode.OneTime );
            itemTapRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "ItemSelectedCommandParameter", BindingMode.OneTime );
            // As in the modern row, enablement reads CanEdit one time per binding context, while
            // the chevron below follows CanEdit changes.
            itemFrame.SetBinding( VisualElement.IsEnabledProperty, "CanEdit", BindingMode.OneTime );
            itemFrame.GestureRecognizers.Add( itemTapRecognizer );

            var chevron = new IxroVo.Cms.Icon
            {
                IconClass = "chevron-right",
                VerticalTextAlignment = TextAlignment.Center
            };

            chevron.SetBinding( VisualElement.IsVisibleProperty, "CanEdit" );

            flexLayout.Children.Add( chevron );

            if ( !isLast )
            {
                // The divider is appended inside the item's stack, under the flex row, so it sits
                // within the row's own frame.
                itemLayout.Children.Add( new IxroVo.Cms.Divider().AddCssClass( "item-divider" ) );
            }

            return itemFrame;
        }

        #endregion
    }

    /// <summary>
    /// Each property stores its value through GetValue and SetValue under a string key. The row
    /// bindings in Panel refer to these keys ("Name", "Value", "CanEdit", the command names), so
    /// renaming one here without updating the matching binding path silently breaks that binding.
    /// </summary>
    internal class PanelItem : Utilities.ViewModelBindableObject
    {
        public string Key { get { return GetValue<string>( "Key" ); } set { SetValue( value, "Key" ); } }

        public string Name { get { return GetValue<string>( "Name" ); } set { SetValue( value, "Name" ); } }

        public string Value { get { return GetValue<string>( "Value" ); } set { SetValue( value, "Value" ); } }

        public string AppendText { get { return GetValue<string>( "AppendText" ); } set { SetValue( value, "AppendText" ); } }

        /// <summary>
        /// Used only by the value label's tap. In the legacy layout its presence is also one of the
        /// two conditions for the value-action-item class.
        /// </summary>
        public ICommand ValueSelectedCommand { get { return GetValue<ICommand>( "ValueSelectedCommand" ); } set { SetValue( value, "ValueSelectedCommand" ); } }

        public object ValueSelectedCommandParameter { get { return GetValue<object>( "ValueSelectedCommandParameter" ); } set { SetValue( value, "ValueSelectedCommandParameter" ); } }

        public ICommand ItemSelectedCommand { get { return GetValue<ICommand>( "ItemSelectedCommand" ); } set { SetValue( value, "ItemSelectedCommand" ); } }

        public object ItemSelectedCommandParameter { get { return GetValue<object>( "ItemSelectedCommandParameter" ); } set { SetValue( value, "ItemSelectedCommandParameter" ); } }

        /// <summary>
        /// Drives both the chevron's visibility and the row's IsEnabled state.
        /// </summary>
        public bool CanEdit { get { return GetValue<bool>( "CanEdit" ); } set { SetValue( value, "CanEdit" ); } }
    }
}

/*
 * Builds the card shown for a person-details search result entirely in code, with no XAML, and
 * returns it as an untyped object. A five-row grid sits inside a rounded StyledBorderView. Row 0
 * is a header with a bound, repeated icon strip on the left and a connection-status caption plus
 * coloured dot on the right. Rows 1–4 show age, spouse, address and phone. Every value is bound by
 * property-path name against the card's binding context, so that context must expose these exact
 * names.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using System.Collections.Generic;
using IxroVo.Cms;
using IxroVo.UI.Views;

namespace IxroVo
{
	public partial class SearchTemplates : ResourceDictionary
	{
		/// <summary>
		/// Each call builds a new, independent element tree. The object return type matches the
		/// factory shape that DataTemplate accepts, the same way LoadDataViewIconTemplate is passed
		/// to DataTemplate below.
		/// </summary>
		private object LoadPersonDetailsTemplate()
		{
			var iconsLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				StyleClass = new List<string> { "spacing-8" }
			};
			// Puts the icons in the Star column of headerGrid, so they take whatever width the
			// status area leaves over.
			Grid.SetRow(iconsLayout, 0);
			Grid.SetColumn(iconsLayout, 0);
			iconsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DataViewIcons"));
			BindableLayout.SetItemTemplate(iconsLayout, new DataTemplate(LoadDataViewIconTemplate));

			var statusLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				StyleClass = new List<string> { "spacing-4" }
			};
			// Column 1 is Auto, so it is sized to the status text plus the dot. No row is set, so
			// it defaults to row 0.
			Grid.SetColumn(statusLayout, 1);
			statusLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConnectionStatus", converter: CreateNotEmptyConverter()));

			var statusLabel = new Label
			{
				StyleClass = new List<string> { "caption1", "text-interface-strong" },
				VerticalOptions = LayoutOptions.Center
			};
			statusLabel.SetBinding(Label.TextProperty, new Binding("ConnectionStatus"));
			statusLayout.Children.Add(statusLabel);

			// A corner radius of 6 is half of the 12-unit side, which turns the border into a
			// circle.
			var statusDot = new Border
			{
				HeightRequest = 12.0,
				WidthRequest = 12.0,
				StrokeShape = new RoundRectangle
				{
					CornerRadius = new CornerRadius(6.0, 6.0, 6.0, 6.0)
				},
				VerticalOptions = LayoutOptions.Center
			};
			statusDot.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ConnectionStatusColor"));
			statusLayout.Children.Add(statusDot);

			var headerGrid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto))
			};
			Grid.SetRow(headerGrid, 0);
			headerGrid.Children.Add(iconsLayout);
			headerGrid.Children.Add(statusLayout);

			var contentGrid = new Grid
			{
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)),
				StyleClass = new List<string> { "gap-row-4" }
			};
			contentGrid.Children.Add(headerGrid);
			contentGrid.Children.Add(CreateDetailLabel(1, new Binding("Age", stringFormat: "{0} years old"), "ShowAge", "Age"));
			contentGrid.Children.Add(CreateDetailLabel(2, new Binding("SpouseName", stringFormat: "Spouse: {0}"), "ShowSpouse", "SpouseName"));
			contentGrid.Children.Add(CreateDetailLabel(3, new Binding("Address"), "ShowAddress", "Address"));
			contentGrid.Children.Add(CreateDetailLabel(4, new Binding("PhoneNumberFormatted"), "ShowPhoneNumber", "PhoneNumberFormatted"));

			var card = new StyledBorderView
			{
				StyleClass = new List<string> { "bg-interface-softer", "p-8", "rounded-sm", "ml-48", "mr-24", "mb-8" }
			};
			card.SetValue(Border.ContentProperty, contentGrid);
			return card;

			// Calls ProvideValue with a null service provider and creates a new converter instance
			// on every call.
			static IValueConverter CreateNotEmptyConverter()
			{
				return ((IMarkupExtension<IValueConverter>)new Conversion.StringIsNotNullOrWhiteSpaceConverterExtension()).ProvideValue(null);
			}

			// The row must be 1–4 to land in one of contentGrid's defined rows. The value is bound
			// separately from textBinding because the text may carry a StringFormat. For example,
			// Age shows as "{0} years old", while the emptiness test uses the raw Age value.
			static Label CreateDetailLabel(int row, Binding textBinding, string showPath, string valuePath)
			{
				var label = new Label
				{
					StyleClass = new List<string> { "caption1", "text-interface-strong" }
				};
				label.SetBinding(Label.TextProperty, textBinding);
				Grid.SetRow(label, row);
				// Visibility combines the showPath value with the not-empty result for valuePath,
				// passing both through AllTrueMultiValueConverter.
				label.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
				{
					Converter = new AllTrueMultiValueConverter(),
					Bindings =
					{
						new Binding(showPath),
						new Binding(valuePath, converter: CreateNotEmptyConverter())
					}
				});
				return label;
			}
		}
	}
}

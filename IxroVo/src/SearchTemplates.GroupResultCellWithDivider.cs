/*
 * Builds the visual tree for one grouped search-result cell: a two-row grid whose top row holds a
 * content view styled by a shared control template, and whose bottom row holds a thin divider. The
 * template is found by key through a static-resource lookup. That lookup needs a service provider
 * that describes the target object, its chain of parents, the name scopes, the XML namespace
 * prefixes and a type resolver. The finished cell is returned with its own name scope attached.
 */
namespace IxroVo
{
    public partial class SearchTemplates : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        private sealed partial class GroupResultCellWithDivider
        {
            internal object LoadDataTemplate()
            {
                global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension staticResource = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
                global::Microsoft.Maui.Controls.ContentView resultView = new global::Microsoft.Maui.Controls.ContentView();
                global::Microsoft.Maui.Controls.BoxView divider = new global::Microsoft.Maui.Controls.BoxView();
                global::Microsoft.Maui.Controls.ContentView dividerView = new global::Microsoft.Maui.Controls.ContentView();
                global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
                global::IxroVo.Cms.ViewCell cell = new global::IxroVo.Cms.ViewCell();
                global::Microsoft.Maui.Controls.Internals.NameScope nameScope = new global::Microsoft.Maui.Controls.Internals.NameScope();
                // The one scope attached to the cell is also passed four times in the scope list
                // below, so the cell, grid and content view all share it.
                global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(cell, nameScope);


                // Both rows are Auto-sized, so each takes the height of its content. The second
                // row is only as tall as the 1-unit divider.
                grid.RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection
                {
                        new global::Microsoft.Maui.Controls.RowDefinition
                        {
                            Height = global::Microsoft.Maui.GridLength.Auto
                        },
                        new global::Microsoft.Maui.Controls.RowDefinition
                        {
                            Height = global::Microsoft.Maui.GridLength.Auto
                        }
                };


                staticResource.Key = "GroupSearchResultItemTemplate";
                global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider serviceProvider = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
                var valueTargetType = typeof(global::Microsoft.Maui.Controls.Xaml.IProvideValueTarget);
                // The array lists the target first, then its parents from the inside out: content
                // view, grid, cell, and then every entry of parentValues from index 3 on. For
                // example, two parentValues give an array of five.
                object[] targetAndParents = new object[parentValues.Length + 3];
                global::System.Array.Copy(parentValues, 0, targetAndParents, 3, parentValues.Length);
                targetAndParents[0] = resultView;
                targetAndParents[1] = grid;
                targetAndParents[2] = cell;
                // The provider names ControlTemplateProperty as the property being set, with six
                // scopes: the cell's scope four times, then _scope23 and _scope0.
                var valueTargetProvider = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(
                targetAndParents,
                        global::Microsoft.Maui.Controls.TemplatedView.ControlTemplateProperty,
                        new global::Microsoft.Maui.Controls.Internals.NameScope[] {
                        nameScope,
                        nameScope,
                        nameScope,
                        nameScope,
                        _scope23,
                        _scope0
                        }, false);
                serviceProvider.Add(valueTargetType, valueTargetProvider);

                // The same provider instance also answers reference lookups.
                serviceProvider.Add(typeof(global::Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider);
                var typeResolverType = typeof(global::Microsoft.Maui.Controls.Xaml.IXamlTypeResolver);
                // These prefixes, together with the assembly that holds this class, let the type
                // resolver map prefixed type names to types.
                global::Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver namespaceResolver = new global::Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver();
                namespaceResolver.Add("", "http://schemas.microsoft.com/dotnet/2021/maui");
                namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                namespaceResolver.Add("Rock", "clr-namespace:IxroVo.Cms");
                namespaceResolver.Add("RockViews", "clr-namespace:IxroVo.UI.Views");
                namespaceResolver.Add("Utilities", "clr-namespace:IxroVo.Utilities");
                namespaceResolver.Add("Behaviors", "clr-namespace:IxroVo.UI.Behaviors");
                global::System.Reflection.Assembly assembly = typeof(GroupResultCellWithDivider).Assembly;
                serviceProvider.Add(typeResolverType, new global::Microsoft.Maui.Controls.Xaml.Internals.XamlTypeResolver(namespaceResolver, assembly));
                serviceProvider.Add(typeof(global::Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new global::Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider(new global::Microsoft.Maui.Controls.Xaml.XmlLineInfo(307, 30)));
                // The lookup is by the key set above. The direct cast below throws if the resource
                // found is not a ControlTemplate.
                object providedValue = staticResource.ProvideValue(serviceProvider);
                resultView.ControlTemplate = (global::Microsoft.Maui.Controls.ControlTemplate)providedValue;
                // The content view has no row set, so it sits in row 0.
                grid.Children.Add(resultView);
                dividerView.StyleClass = new global::System.Collections.Generic.List<string>()
                {
                    "px-16"
                };
                // Row 1 puts the divider under the result.
                dividerView.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                divider.HeightRequest = 1;
                divider.StyleClass = new global::System.Collections.Generic.List<string>()
                {
                    "text-interface-soft"
                };
                dividerView.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, divider);
                grid.Children.Add(dividerView);
                // The grid is attached as the cell's view only after all its children are added.
                cell.View = grid;
                return cell;
            }

        }
    }
}

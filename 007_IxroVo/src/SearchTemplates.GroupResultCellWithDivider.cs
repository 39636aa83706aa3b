namespace IxroVo
{
    public partial class SearchTemplates : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        private sealed partial class fk
        {
            /// <summary>
            /// Builds one search result cell: a two-row grid whose first row shows the shared group
            /// result template and whose second row holds a one-unit-high divider line.
            /// </summary>
            internal object LoadDataTemplate()
            {
                global::Microsoft.Maui.Controls.Internals.NameScope __the_scope_0 = _scope0;
                global::Microsoft.Maui.Controls.Internals.NameScope __the_scope_23 = _scope23;
                global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension __Microsoft_Maui_Controls_Xaml_StaticResourceExtension = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
                global::Microsoft.Maui.Controls.ContentView __Microsoft_Maui_Controls_ContentView = new global::Microsoft.Maui.Controls.ContentView();
                global::Microsoft.Maui.Controls.BoxView __Microsoft_Maui_Controls_BoxView = new global::Microsoft.Maui.Controls.BoxView();
                global::Microsoft.Maui.Controls.ContentView __Microsoft_Maui_Controls_ContentView_14 = new global::Microsoft.Maui.Controls.ContentView();
                global::Microsoft.Maui.Controls.Grid __Microsoft_Maui_Controls_Grid = new global::Microsoft.Maui.Controls.Grid();
                global::IxroVo.Cms.ViewCell __IxroVo_Cms_ViewCell = new global::IxroVo.Cms.ViewCell();
                global::Microsoft.Maui.Controls.Internals.NameScope __nameScope = new global::Microsoft.Maui.Controls.Internals.NameScope();
                // The cell gets its own name scope so names inside each produced cell do not clash
                // with other cells built from this template.
                global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(__IxroVo_Cms_ViewCell, __nameScope);


                // Both rows size to their content, so the divider row is only as tall as its
                // padded line.
                __Microsoft_Maui_Controls_Grid.RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection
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


                // The result layout is looked up by key at load time, so a resource named
                // GroupSearchResultItemTemplate must exist in scope or the lookup fails.
                __Microsoft_Maui_Controls_Xaml_StaticResourceExtension.Key = "GroupSearchResultItemTemplate";
                global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension __staticResource = __Microsoft_Maui_Controls_Xaml_StaticResourceExtension;
                global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider __mcsps = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
                global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider __ProvideValueServiceProvider_24 = __mcsps;
                var __ivt = typeof(global::Microsoft.Maui.Controls.Xaml.IProvideValueTarget);
                // The first three slots hold the target chain from innermost to outermost, content
                // view then grid then cell, and the outer parents follow; with two outer parents
                // the array holds five entries.
                object[] __targetAndParents = new object[parentValues.Length + 3];
                global::System.Array.Copy(parentValues, 0, __targetAndParents, 3, parentValues.Length);
                __targetAndParents[0] = __Microsoft_Maui_Controls_ContentView;
                __targetAndParents[1] = __Microsoft_Maui_Controls_Grid;
                __targetAndParents[2] = __IxroVo_Cms_ViewCell;
                // The lookup targets the ControlTemplate property of the first content view, and
                // the name scopes are searched from the cell's own scope out to the enclosing
                // ones.
                var __pvt = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(
                __targetAndParents,
                        global::Microsoft.Maui.Controls.TemplatedView.ControlTemplateProperty,
                        new global::Microsoft.Maui.Controls.Internals.NameScope[] {
                        __nameScope,
                        __nameScope,
                        __nameScope,
                        __nameScope,
                        __the_scope_23,
                        __the_scope_0
                        }, false);
                object rootProvidedValueTargetObject_17 = __pvt;
                __ProvideValueServiceProvider_24.Add(__ivt, __pvt);

                __ProvideValueServiceProvider_24.Add(typeof(global::Microsoft.Maui.Controls.Xaml.IReferenceProvider), rootProvidedValueTargetObject_17);
                global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider __ProvideValueServiceProvider_25 = __ProvideValueServiceProvider_24;
                var __svcProvider_25 = __ProvideValueServiceProvider_25;
                var __ixnr_25 = typeof(global::Microsoft.Maui.Controls.Xaml.IXamlTypeResolver);
                global::Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver __ns_25 = new global::Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver();
                __ns_25.Add("", "http://schemas.microsoft.com/dotnet/2021/maui");
                __ns_25.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                __ns_25.Add("Rock", "clr-namespace:IxroVo.Cms");
                __ns_25.Add("RockViews", "clr-namespace:IxroVo.UI.Views");
                __ns_25.Add("Utilities", "clr-namespace:IxroVo.Utilities");
                __ns_25.Add("Behaviors", "clr-namespace:IxroVo.UI.Behaviors");
                global::System.Reflection.Assembly __arTr_25 = typeof(fk).Assembly;
                __svcProvider_25.Add(__ixnr_25, new global::Microsoft.Maui.Controls.Xaml.Internals.XamlTypeResolver(__ns_25, __arTr_25));
                __ProvideValueServiceProvider_25.Add(typeof(global::Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new global::Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider(new global::Microsoft.Maui.Controls.Xaml.XmlLineInfo(307, 30)));
                // The provided value is cast to ControlTemplate, so a resource of another type
                // under that key throws here.
                object __providedValue = __staticResource.ProvideValue(__ProvideValueServiceProvider_25);
                __Microsoft_Maui_Controls_ContentView.ControlTemplate = (global::Microsoft.Maui.Controls.ControlTemplate)__providedValue;
                __Microsoft_Maui_Controls_Grid.Children.Add(__Microsoft_Maui_Controls_ContentView);
                __Microsoft_Maui_Controls_ContentView_14.StyleClass = new global::System.Collections.Generic.List<string>()
                {
                    "px-16"
                };
                // Row index 1 places the divider below the result, which sits in the default row
                // 0.
                __Microsoft_Maui_Controls_ContentView_14.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
                // A height of 1 makes the box a thin line, and its colour comes from the style
                // class.
                __Microsoft_Maui_Controls_BoxView.HeightRequest = (double)1;
                __Microsoft_Maui_Controls_BoxView.StyleClass = new global::System.Collections.Generic.List<string>()
                {
                    "text-interface-soft"
                };
                __Microsoft_Maui_Controls_ContentView_14.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, (object)__Microsoft_Maui_Controls_BoxView);
                __Microsoft_Maui_Controls_Grid.Children.Add(__Microsoft_Maui_Controls_ContentView_14);
                __IxroVo_Cms_ViewCell.View = __Microsoft_Maui_Controls_Grid;
                return __IxroVo_Cms_ViewCell;
            }

        }
    }
}

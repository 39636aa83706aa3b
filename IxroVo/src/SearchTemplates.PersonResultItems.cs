/*
 * Builds expandable person search result cells, each with a header view and a detail view whose
 * control templates are looked up by key. The lookup checks this dictionary first, then the
 * application's resources. The divider variant also attaches a one-unit-high BoxView wrapped in a
 * padded ContentView.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace IxroVo;

public partial class SearchTemplates : global::Microsoft.Maui.Controls.ResourceDictionary
{
    /// <summary>
    /// Each call creates fresh views and repeats the template lookups, so cells never share view
    /// instances.
    /// </summary>
    internal object LoadPersonSearchResultItem ()
    {
        return new global::IxroVo.Cms.ExpanderViewCell () {
            ExpandedView = new global::Microsoft.Maui.Controls.ContentView () {
                ControlTemplate = FindControlTemplate ("PersonSearchResultItemTemplateDetail"),
            },
            HeaderView = new global::Microsoft.Maui.Controls.ContentView () {
                ControlTemplate = FindControlTemplate ("PersonSearchResultItemTemplateHeader"),
            },
        };
    }

    internal object LoadPersonSearchResultItemWithDivider ()
    {
        global::System.Collections.Generic.List<string> class1 = new global::System.Collections.Generic.List<string>(1);
        class1.Add("px-8");
        global::System.Collections.Generic.List<string> class2 = new global::System.Collections.Generic.List<string>(1);
        class2.Add("text-interface-soft");
        var dividerView = new global::Microsoft.Maui.Controls.ContentView () {
            StyleClass = class1,
            Content = new global::Microsoft.Maui.Controls.BoxView () {
                HeightRequest = 1.0,
                StyleClass = class2,
            },
        };
        // The row is stored as an attached property on the divider and only matters if its
        // eventual parent is a Grid.
        global::Microsoft.Maui.Controls.Grid.SetRow (dividerView, 1);

        return new global::IxroVo.Cms.ExpanderViewCell () {
            ExpandedView = new global::Microsoft.Maui.Controls.ContentView () {
                ControlTemplate = FindControlTemplate ("PersonSearchResultItemTemplateDetail"),
            },
            HeaderView = new global::Microsoft.Maui.Controls.ContentView () {
                ControlTemplate = FindControlTemplate ("PersonSearchResultItemTemplateHeader"),
            },
            DividerView = dividerView,
        };
    }

    private global::Microsoft.Maui.Controls.ControlTemplate FindControlTemplate (string key)
    {
        // A key found in this dictionary wins over the same key in application resources; a value
        // that is not a ControlTemplate makes the cast throw.
        if (TryGetValue (key, out var value))
        {
            return (global::Microsoft.Maui.Controls.ControlTemplate)value;
        }

        // When there is no current application, this check is skipped and the lookup falls through
        // to the exception.
        if (global::Microsoft.Maui.Controls.Application.Current?.Resources != null
            && global::Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue (key, out value))
        {
            return (global::Microsoft.Maui.Controls.ControlTemplate)value;
        }

        // A missing template fails loudly here instead of returning null and leaving the cell
        // without a template.
        throw new KeyNotFoundException ($"StaticResource not found for key {key}");
    }
}

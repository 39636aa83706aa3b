/*
 * Builds the icon view for a search template: its icon class comes from the bound item, and a
 * style trigger applies the item's HighlightColor while its HighlightIcon value matches "True".
 */
namespace IxroVo
{
    public partial class SearchTemplates : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        private static object LoadHighlightIconTemplate()
        {
            global::IxroVo.Cms.Icon icon = new global::IxroVo.Cms.Icon();

            // The path resolves against the bound item, so each result shows its own icon class.
            icon.SetBinding(global::IxroVo.Cms.Icon.IconClassProperty, new global::Microsoft.Maui.Controls.Binding("IconCssClass"));
            icon.StyleClass = new global::System.Collections.Generic.List<string>(1)
            {
                "text-interface-strong"
            };

            // When HighlightIcon stops matching, the trigger's setter is undone and the earlier
            // text color returns.
            global::Microsoft.Maui.Controls.DataTrigger highlightTrigger = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::IxroVo.Cms.Icon))
            {
                Binding = new global::Microsoft.Maui.Controls.Binding("HighlightIcon"),
                Value = "True"
            };
            // The setter's value is a binding, so highlighted icons follow HighlightColor instead
            // of a fixed color.
            highlightTrigger.Setters.Add(new global::Microsoft.Maui.Controls.Setter
            {
                Property = global::Microsoft.Maui.Controls.Label.TextColorProperty,
                Value = new global::Microsoft.Maui.Controls.Binding("HighlightColor")
            });

            global::Microsoft.Maui.Controls.Style style = new global::Microsoft.Maui.Controls.Style(typeof(global::IxroVo.Cms.Icon));
            style.Triggers.Add(highlightTrigger);
            icon.Style = style;

            return icon;
        }
    }
}

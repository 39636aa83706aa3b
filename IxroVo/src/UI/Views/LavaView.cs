using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Lava;

namespace IxroVo.UI.Views;

/// <summary>
/// A custom view used in XAML that will render a Lava template and display the results.
/// </summary>
/// <seealso cref="Microsoft.Maui.Controls.ContentView" />
public class LavaView : ContentView
{
    #region Properties

    /// <summary>
    /// Gets or sets the definition of the content template using the Lava.
    /// </summary>
    /// <value>
    /// The lava template.
    /// </value>
    public string LavaTemplate { get; set; }

    /// <summary>
    /// Gets or sets the key for the merged object that will be added to the merge
    /// fields for this view.
    /// </summary>
    /// <value>
    /// The lava context key.
    /// </value>
    public string LavaContextKey { get; set; } = "Context";

    /// <summary>
    /// Gets or sets the merge fields that will be available when processing the Lava template.
    /// </summary>
    /// <value>
    /// The merge fields.
    /// </value>
    public IDictionary<string, object> MergeFields { get; set; }

    #endregion

    /// <summary>
    /// Called when binding context of this instance changes.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        // The content is rebuilt on every binding context change; LavaTemplate and MergeFields are
        // plain properties, and changing them does not re-render on its own.
        base.OnBindingContextChanged();

        UpdateContentView();
    }

    protected virtual void UpdateContentView()
    {
        string template;

        template = LavaTemplate;

        // Given fields are copied, so adding the context key never alters the caller's dictionary.
        // The common fields are used only when none were given.
        IDictionary<string, object> mergeFields = MergeFields == null
            ? LavaHelper.GetCommonMergeFields()
            : new Dictionary<string, object>( MergeFields );

        // Add the current binding context to the merge fields
        mergeFields.AddOrReplace( LavaContextKey, BindingContext );

        template = this.ResolveViewModelMergeFieldsSafely( template, mergeFields );

        // Wrap the outer content in a ContentView so Maui can process the XAML
        template = template.WrapOuterXamlContent( "ContentView" );

        // Finally, load the XAML inside the ContentView
        try
        {
            this.LoadFromXaml( template );
        }
        catch ( Exception ex )
        {
            // A load failure replaces the whole content with a notice instead of throwing out of
            // the binding context change.
            Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
        }
    }
}

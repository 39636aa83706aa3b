/*
 * Shows the package, shell and app store versions from AppState.Current.ApplicationDetails as one
 * label, with each name in bold.
 */
using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// Represents a human readable description of the application version and the shell version.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.ContentView" />
    public class ApplicationInfo : ContentView
    {
        /// <summary>
        /// Invoked whenever the parent of the View is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The label is built only when the view has no content yet, so the versions are read
            // once and later changes are not shown.
            if ( Parent != null && Content == null )
            {
                UpdateContent();
            }
        }

        private void UpdateContent()
        {
            var formattedText = new FormattedString();

            formattedText.Spans.Add( new Span { Text = "Package Version", FontAttributes = FontAttributes.Bold } );
            formattedText.Spans.Add( new Span { Text = ": " + AppState.Current.ApplicationDetails.PackageVersion + "\n" } );
            formattedText.Spans.Add( new Span { Text = "Shell Version", FontAttributes = FontAttributes.Bold } );
            formattedText.Spans.Add( new Span { Text = ": " + AppState.Current.ApplicationDetails.ShellVersion + "\n" } );
            formattedText.Spans.Add( new Span { Text = "App Store Version", FontAttributes = FontAttributes.Bold } );
            // The last line puts the build version in parentheses after the application version,
            // e.g. ": 1.2 (45)", and has no trailing newline.
            formattedText.Spans.Add( new Span { Text = $": {AppState.Current.ApplicationDetails.ApplicationVersion} ({AppState.Current.ApplicationDetails.BuildVersion})" } );

            Content = new Label
            {
                FormattedText = formattedText
            };
        }
    }
}

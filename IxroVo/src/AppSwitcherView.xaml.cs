using System;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.UI;
using Microsoft.Maui.Graphics;
using IxroVo.UI.Views;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;

namespace IxroVo
{
    /// <summary>
    /// This class displays a view for App Id and Url that
    /// is only used for sample apps.
    /// </summary>
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class AppSwitcherView : ContentView
    {
        /// <summary>
        /// This event will occur when the user clicks the Launch App button
        /// and indicates they are ready to proceed with the data they entered.
        /// </summary>
        public event EventHandler LaunchAppClick;

        /// <summary>
        /// This event will occur when the user clicks the Reset Data button
        /// and indicates they want to clear all App Http Cache data.
        /// </summary>
        public event EventHandler ResetDataClick;

        /// <summary>
        /// Creates a new instance of the <see cref="AppSwitcherView"/> class.
        /// </summary>
        public AppSwitcherView()
        {
            // Must run before any bindings or named elements are used, since it builds the view
            // from the XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Clicked event of the LaunchApp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void LaunchApp_Clicked( object sender, EventArgs e )
        {
            // The button is enabled only while the bound IsValid is true, so subscribers can rely
            // on the entries having passed that check. With no subscribers, nothing happens.
            LaunchAppClick?.Invoke( this, EventArgs.Empty );
        }

        /// <summary>
        /// Handles the Clicked event of the ResetData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ResetData_Clicked( object sender, EventArgs e )
        {
            ResetDataClick?.Invoke( this, EventArgs.Empty );

            // The confirmation is shown right after the ResetDataClick handlers return, so it
            // assumes any clearing they do is synchronous; it does not wait for async work.
            // ClosestAncestor<Page>() needs the view to be inside a Page when clicked, and the
            // DisplayAlert task is not awaited.
            this.ClosestAncestor<Page>().DisplayAlert( "Reset Complete", "All cached application data has been cleared.", "OK" );
        }
    }
}

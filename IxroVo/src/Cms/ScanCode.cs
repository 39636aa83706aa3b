using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides a barcode scanner that can automatically detect barcodes.
    /// </summary>
    [ContentProperty( nameof( Template ) )]
    public class ScanCode : ContentView
    {
        /// <summary>
        /// The page to display when scanning in fullscreen mode.
        /// </summary>
        private CameraViewPage _fullscreenCameraPage;

        /// <summary>
        /// The camera view to use when in paused mode.
        /// </summary>
        private CameraView _passiveCameraView;

        /// <summary>
        /// Store the CommandProperty.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( ScanCode ) );

        /// <summary>
        /// Gets or sets the command to invoke when the user performs a scan.
        /// </summary>
        public ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>
        /// Store the CommandParameterProperty.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( ScanCode ) );

        /// <summary>
        /// Gets or sets the parameter to pass to <see cref="Command"/>.
        /// </summary>
        public object CommandParameter
        {
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }

        /// <summary>
        /// The backing value for the Value property.
        /// </summary>
        private string _value = string.Empty;

        /// <summary>
        /// Gets the value recognized by the scanner.
        /// </summary>
        public string Value
        {
            get => _value;
            private set
            {
                OnPropertyChanging( nameof( Value ) );
                _value = value;
                OnPropertyChanged( nameof( Value ) );
            }
        }

        /// <summary>
        /// Gets or sets the method used to activate barcode scanning. The
        /// <see cref="IxroVo.Utilities.CameraMode.Automatic" /> mode
        /// will launch a full screen barcode scanner.
        /// </summary>
        public IxroVo.Utilities.CameraMode Mode { get; set; }

        /// <summary>
        /// Store the value for the ButtonText property.
        /// </summary>
        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create( nameof( ButtonText ), typeof( string ), typeof( ScanCode ), "Scan" );

        /// <summary>
        /// Gets or sets the button text.
        /// </summary>
        public string ButtonText
        {
            get => ( string ) GetValue( ButtonTextProperty );
            set => SetValue( ButtonTextProperty, value );
        }

        /// <summary>
        /// Gets the command to invoke when the user wants to scan a code.
        /// </summary>
        public ICommand Scan { get; }

        /// <summary>
        /// Gets or sets the control or layout to be used as the content which
        /// the user will press to activate a code scan session on the device.
        /// </summary>
        public View Template { get; set; }

        /// <summary>
        /// Gets or sets the CSS class list for the button when one is generated
        /// from the default <see cref="ButtonText"/> property value.
        /// </summary>
        /// <value>
        /// The CSS class list.
        /// </value>
        [TypeConverter( typeof( ListStringTypeConverter ) )]
        public IList<string> ButtonStyleClass { get; set; } = new List<string>() { "btn", "btn-default" };

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanCode"/> class.
        /// </summary>
        public ScanCode()
        {
            // The task returned by StartScan is discarded, so the command finishes before the page
            // is pushed and does not observe failures from the push.
            Scan = new Command( () =>
            {
                StartScan();
            } );
        }

        /// <summary>
        /// Handle the parent being set, this happens after things are setup in
        /// the .xaml file. We can safely access the properties and other layout
        /// data now.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Parent becomes null when the view is removed, so setup only runs on attach. It runs
            // again on every re-attach, which rebuilds Content and, in Automatic mode, opens
            // another fullscreen scanner.
            if ( Parent != null )
            {
                PrepareCameraAsync();
            }
        }

        /// <summary>
        /// Setups the content according to the properties.
        /// </summary>
        private void SetupContent()
        {
            // Stays null when there is no Template and ButtonText is null or whitespace, leaving
            // no visible trigger.
            View content = null;

            if ( Template != null )
            {
                content = Template;
            }
            else if ( ButtonText.IsNotNullOrWhiteSpace() )
            {
                var button = new Button
                {
                    StyleClass = ButtonStyleClass,
                    Command = Scan
                };

                button.SetBinding( Button.TextProperty, new Binding( nameof( ButtonText ) ) { Source = this } );

                content = button;
            }

            // StartPassiveScan must run before the second Add because it is what creates
            // _passiveCameraView. The trigger content sits directly above the hidden camera with
            // no gap.
            if ( Mode == Utilities.CameraMode.Passive )
            {
                var layout = new StackLayout
                {
                    Spacing = 0
                };

                layout.Children.Add( content );
                StartPassiveScan();
                layout.Children.Add( _passiveCameraView );

                Content = layout;
            }
            else
            {
                Content = content;
            }

            // Runs after Content is assigned, so the fullscreen scanner opens over an already
            // built control.
            if ( Mode == Utilities.CameraMode.Automatic )
            {
                StartScan();
            }
        }

        /// <summary>
        /// Prepares the camera asynchronous.
        /// </summary>
        private async Task PrepareCameraAsync()
        {
            // Content is only built once camera permission is granted; on refusal the control
            // keeps whatever Content it had. SetupContent is marshalled to the main thread because
            // it replaces views.
            if ( await PermissionHelper.AskForCameraPermissionAsync() )
            {
                await MainThread.InvokeOnMainThreadAsync( SetupContent );
            }
        }

        /// <summary>
        /// Activates scanning.
        /// </summary>
        public async Task StartScan()
        {
            // Each call builds a new page and makes it the one that a detected code will close.
            _fullscreenCameraPage = new CameraViewPage();
            _fullscreenCameraPage.DetectedCodes += CameraView_DetectedCodes;
            // Captured once so the Close item pops from the same navigation stack the page was
            // pushed onto.
            var navigation = this.GetXamPage().Navigation;

            _fullscreenCameraPage.ToolbarItems.Add( new ToolbarItem
            {
                Text = "Close",
                Command = new Command( () => navigation.PopModalAsync() )
            } );

            // Off Android the page is wrapped in a NavigationPage, which supplies the navigation
            // bar that shows the Close toolbar item; the "navigation-bar" class styles that bar.
            if ( DeviceInfo.Platform == DevicePlatform.Android )
            {
                await navigation.PushModalAsync( _fullscreenCameraPage );
            }
            else
            {
                var navigationPage = new NavigationPage( _fullscreenCameraPage );
                navigationPage.AddCssClass( "navigation-bar" );

                await navigation.PushModalAsync( navigationPage );
            }
        }

        /// <summary>
        /// Activates the passive scanning. This will result in the
        /// <see cref="ScanCode"/> instance having a minimal height and passively
        /// scanning for codes. The <see cref="Value" /> property will be set
        /// for every code detected, but is not cleared once codes stop being
        /// detected. This allows the user to keep presenting their code until
        /// it is no longer needed.
        /// </summary>
        public void StartPassiveScan()
        {
            // One unit high and fully transparent, so the camera keeps scanning while taking
            // almost no space and staying unseen.
            _passiveCameraView = new CameraView
            {
                HeightRequest = 1,
                Opacity = 0
            };

            _passiveCameraView.DetectedCodes += CameraView_DetectedCodes;
        }

        /// <summary>
        /// Chooses the barcode to use as the best representation of what has
        /// been scanned.
        /// </summary>
        /// <param name="codes">The codes that were scanned from one camera frame.</param>
        /// <returns>The value that best suits one of the codes.</returns>
        protected virtual string GetBestCode( IEnumerable<string> codes )
        {
            // First throws on an empty sequence. An override may return null to ignore a frame,
            // because the handler then returns early.
            return codes.First();
        }

        /// <summary>
        /// Called when the camera indicates it has detected one or more codes.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private async void CameraView_DetectedCodes( object sender, CameraViewDetectedCodesArgs e )
        {
            // We detected one or more codes.
            var code = GetBestCode( e.Codes );

            // A null choice leaves Value untouched and does not run Command.
            if ( code == null )
            {
                return;
            }

            // Set before the scanner closes and before Command runs, so Command can read the new
            // Value. Change notifications are raised even when the same code is read again.
            Value = code;

            // Scanning is switched off once a code is accepted, so later frames do not run Command
            // again.
            if ( _passiveCameraView != null )
            {
                _passiveCameraView.IsScanning = false;
            }

            var fullscreenPage = _fullscreenCameraPage;

            if ( fullscreenPage != null )
            {
                _fullscreenCameraPage = null;
                fullscreenPage.IsScanning = false;
                var navigation = this.GetXamPage().Navigation;
                var topModal = navigation.ModalStack.LastOrDefault();

                // Awaited so the modal is dismissed before Command runs, letting Command navigate
                // from the page underneath.
                if ( topModal == fullscreenPage || ( topModal as NavigationPage )?.RootPage == fullscreenPage )
                {
                    await navigation.PopModalAsync();
                }
            }

            // Runs without checking CanExecute; a null Command is skipped.
            Command?.Execute( CommandParameter );
        }

        #region Support Classes

        /// <summary>
        /// Provides a camera view within a page.
        /// </summary>
        private class CameraViewPage : ContentPage
        {
            /// <summary>
            /// The fullscreen camera view that was created for the page.
            /// </summary>
            private readonly CameraView _cameraView;

            /// <summary>
            /// An event raised when codes have been detected.
            /// </summary>
            public event EventHandler<CameraViewDetectedCodesArgs> DetectedCodes;

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="CameraView" />
            /// is scanning for codes.
            /// </summary>
            /// <value>
            ///   <c>true</c> if is scanning; otherwise, <c>false</c>.
            /// </value>
            public bool IsScanning
            {
                get => _cameraView.IsScanning;
                set => _cameraView.IsScanning = value;
            }

            public CameraViewPage()
            {
                _cameraView = new CameraView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                _cameraView.DetectedCodes += CameraView_DetectedCodes;

                Content = _cameraView;
            }

            private void CameraView_DetectedCodes( object sender, CameraViewDetectedCodesArgs e )
            {
                // Passes on the inner CameraView as sender, not this page.
                DetectedCodes?.Invoke( sender, e );
            }
        }

        #endregion
    }
}

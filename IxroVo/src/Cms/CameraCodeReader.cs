using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.UI.Views;
using IxroVo.Utilities;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVo.Cms
{
    /// <summary>
    /// A view to that can scan and then navigate to something based on the scanned code.
    /// </summary>
    public class CameraCodeReader : ContentView
    {
        #region Private Variables

        /// <summary>
        /// Both ':' and ';' are accepted at index 2 and at index 5, so "RK:WF;abc" and "RK;WF:abc"
        /// both parse as Rock codes.
        /// </summary>
        private readonly List<char> _supportedSeparators = new List<char> { ':', ';' };

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Provides direct access to the code workflow page guid.
        /// </summary>
        [Obsolete( "WorkflowPage is deprecated in shell v5. Use Page instead." )]
        public static readonly BindableProperty WorkflowPageProperty = BindableProperty.Create( nameof( WorkflowPage ),
            typeof( string ),
            typeof( CameraCodeReader ),
            string.Empty,
            BindingMode.TwoWay,
            propertyChanged: WorkflowPagePropertyChanged );

        /// <summary>
        /// The obsolete property only forwards its value into Page, so all later logic reads Page
        /// alone.
        /// </summary>
        private static void WorkflowPagePropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            ( bindable as CameraCodeReader ).Page = newValue.ToStringSafe();
        }

        /// <summary>
        /// Provides direct access to the code workflow page guid.
        /// </summary>
        public static readonly BindableProperty PageProperty = BindableProperty.Create( nameof( Page ),
            typeof( string ),
            typeof( CameraCodeReader ),
            string.Empty,
            BindingMode.TwoWay );

        /// <summary>
        /// Provides direct access to the NavigateMode of the next page.
        /// </summary>
        public static readonly BindableProperty NavigationModeProperty = BindableProperty.Create( nameof( NavigationMode ),
            typeof( NavigateMode ),
            typeof( CameraCodeReader ),
            NavigateMode.Push,
            BindingMode.TwoWay );

        /// <summary>
        /// Determines if the camera should be allowed to scan.
        /// </summary>
        public static readonly BindableProperty IsScanEnabledProperty = BindableProperty.Create( nameof( IsScanEnabled ),
            typeof( bool ),
            typeof( CameraCodeReader ),
            true,
            BindingMode.TwoWay );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the code workflow page guid.
        /// </summary>
        /// <value>
        /// The code workflow page guid.
        /// </value>
        public string Page
        {
            get { return ( string ) GetValue( PageProperty ); }
            set { SetValue( PageProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the code workflow page guid.
        /// </summary>
        /// <value>
        /// The code workflow page guid.
        /// </value>
        [Obsolete( "WorkflowPage is deprecated in shell v5. Use Page instead." )]
        public string WorkflowPage
        {
            get { return ( string ) GetValue( WorkflowPageProperty ); }
            set { SetValue( WorkflowPageProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the navigation mode of the next page.
        /// </summary>
        /// <value>
        /// The navigation mode of the next page.
        /// </value>
        public NavigateMode NavigationMode
        {
            get { return ( NavigateMode ) GetValue( NavigationModeProperty ); }
            set { SetValue( NavigationModeProperty, value ); }
        }

        /// <summary>
        /// Gets or sets a value indicating if the camera should be allowed to scan.
        /// </summary>
        /// <value>
        /// <c>true</c> if scan is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsScanEnabled
        {
            get { return ( bool ) GetValue( IsScanEnabledProperty ); }
            private set { SetValue( IsScanEnabledProperty, value ); }
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( Parent != null )
            {
                // This is not awaited. It runs every time the view gets a parent, and SetupContent
                // guards against building a second camera.
                PrepareCameraAsync();
            }
        }

        /// <summary>
        /// Finishes the preparation for the camera view.
        /// </summary>
        /// <remarks>
        /// This has to be done in a method that returns <see cref="Task"/> and is a no-op so that we can
        /// properly handle the awaiting of the request without triggering the compiler warning.
        /// </remarks>
        /// <returns></returns>
        private async Task PrepareCameraAsync()
        {
            // If permission is refused, Content stays null and nothing is scanned.
            if ( await PermissionHelper.AskForCameraPermissionAsync() )
            {
                await MainThread.InvokeOnMainThreadAsync( SetupContent );
            }
        }

        private void SetupContent()
        {
            // A repeated parent change must not replace the camera or subscribe DetectedCodes a
            // second time.
            if ( Content != null )
            {
                return;
            }

            var camera = new CameraView();
            camera.DetectedCodes += CameraView_DetectedCodes;

            Content = camera;
        }

        /// <summary>
        /// Processes the code and if anything happens it return <c>true</c>. In
        /// other words this returns true if the code did something and false if
        /// the code was ignored.
        /// </summary>
        /// <param name="code">The code to be processed.</param>
        /// <returns><c>true</c> if this code was processed; otherwise <c>false</c>.</returns>
        private bool ProcessCode( string code )
        {
            // A Rock code needs more than 6 characters, so at least one data character follows
            // index 5. For example, "RK:WF:abc" gives type "WF" and data "abc".
            bool isRockCode = false;

            // First, see if the code is a special Rock code.
            if ( code.StartsWith( "RK" ) && code.Length > 6 && _supportedSeparators.Contains( code[5] ) && _supportedSeparators.Contains( code[2] ) )
            {
                isRockCode = true;
            }

            /*
                Workflow Scanning Flow
                - Scanner scans QR code
                - Get code prefix  RK:
                - Get code type    RK:WF[:/;]12345-abcdef...
                - Get code guid    RK:WF:[12345-abcdef...]
            */

            if ( isRockCode )
            {
                var type = code.Substring( 3, 2 );
                var data = code.Substring( 6 );

                // A WF code with no Page configured falls through and returns false, so it is
                // ignored and scanning continues.
                if ( type == "WF" && Page.IsNotNullOrWhiteSpace() )
                {
                    var (workflowTypeGuid, queryParameters) = StringExtensions.ExplodePageUrl( data );

                    if ( workflowTypeGuid != null )
                    {
                        var (workflowPageGuid, workflowPageQueryParameters) = StringExtensions.ExplodePageUrl( Page );

                        // Query parameters from the configured Page are merged into those from the
                        // scanned data.
                        foreach ( var workflowPageParameter in workflowPageQueryParameters )
                        {
                            queryParameters.AddOrReplace( workflowPageParameter.Key, workflowPageParameter.Value );
                        }

                        // The guid from the scanned code always wins over any WorkflowTypeGuid
                        // from either URL.
                        queryParameters.AddOrReplace( "WorkflowTypeGuid", workflowTypeGuid.Value.ToString() );

                        if ( workflowPageGuid.HasValue )
                        {
                            // Navigation is queued on the dispatcher and not awaited, so this
                            // method returns before the page changes.
                            Dispatcher.Dispatch( async () =>
                            {
                                await AppState.Current.NavigateToPage( this.GetXamPage(), workflowPageGuid.Value, NavigationMode, queryParameters );
                            } );
                        }

                        return true;
                    }
                }
                else if ( type == "PG" )
                {
                    var (pageGuid, queryParameters) = StringExtensions.ExplodePageUrl( data );

                    // A page code counts only if that page exists locally. Otherwise it returns
                    // false and scanning keeps going.
                    if ( pageGuid != null && LocalPageService.Get( pageGuid.Value ) != null )
                    {
                        AppState.Current.NavigateToPage( this.GetXamPage(), pageGuid.Value, NavigationMode, queryParameters );

                        return true;
                    }
                }
            }
            else if ( Page.IsNotNullOrWhiteSpace() )
            {
                // Any non-Rock code is handed to the configured Page as "data", replacing an
                // existing "data" parameter.
                var (pageGuid, queryParameters) = StringExtensions.ExplodePageUrl( Page );

                if ( pageGuid != null )
                {
                    queryParameters = queryParameters ?? new Dictionary<string, string>();
                    queryParameters.AddOrReplace( "data", code );

                    AppState.Current.NavigateToPage( this.GetXamPage(), pageGuid.Value, NavigationMode, queryParameters );
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// This ensures Page_Appearing is subscribed only once. It is never unsubscribed.
        /// </summary>
        bool _appearingAttached;

        private void CameraView_DetectedCodes( object sender, CameraViewDetectedCodesArgs e )
        {
            // The setter is private and the default is true.
            if ( !IsScanEnabled )
            {
                return;
            }

            if ( !_appearingAttached )
            {
                this.GetXamPage().Appearing += Page_Appearing;
                _appearingAttached = true;
            }

            foreach ( var code in e.Codes )
            {
                // Scanning stops after a handled code, but the remaining codes in the same batch
                // are still processed.
                if ( ProcessCode( code ) )
                {
                    try
                    {
                        ( ( CameraView ) Content ).IsScanning = false;
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Scanning resumes when the hosting page shows again, for example after returning from the
        /// page a scan opened.
        /// </summary>
        private void Page_Appearing( object sender, EventArgs e )
        {
            if ( Content != null )
            {
                ( ( CameraView ) Content ).IsScanning = true;
            }
        }

        #endregion
    }
}

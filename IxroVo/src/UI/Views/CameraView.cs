/*
 * Passes non-empty batches of code strings to DetectedCodes subscribers, wrapped in
 * CameraViewDetectedCodesArgs and raised on the main thread, but only while IsScanning is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace IxroVo.UI.Views
{
    public class CameraView : View
    {
        public CameraView() : base()
        {
        }

        #region Events

        public event EventHandler<CameraViewDetectedCodesArgs> DetectedCodes;

        #endregion

        #region Properties

        /// <summary>
        /// Starts true; setting it false makes CameraDetectedCodes drop incoming batches silently.
        /// </summary>
        public bool IsScanning { get; set; } = true;

        #endregion

        #region Work Methods

        /// <summary>
        /// Handle codes detected by the camera
        /// </summary>
        /// <param name="codes"></param>
        public void CameraDetectedCodes( IEnumerable<string> codes )
        {
            // Both checks happen on the calling thread, so a batch accepted here is still
            // delivered if IsScanning turns false before the queued action runs.
            if ( codes.Any() && IsScanning == true )
            {
                // Ensure we're on the main thread before alerting the control of detected codes
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    // Subscribers are read when the queued action runs, not when it was queued.
                    DetectedCodes?.Invoke( this, new CameraViewDetectedCodesArgs( codes ) );
                } );
            }
        }

        #endregion
    }

    public class CameraViewDetectedCodesArgs : EventArgs
    {
        public IEnumerable<string> Codes { get; }

        public CameraViewDetectedCodesArgs( IEnumerable<string> codes )
        {
            Codes = codes;
        }
    }
}

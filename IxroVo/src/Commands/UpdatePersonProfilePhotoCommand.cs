using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

using IxroVo.Cms;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

using ContentPage = Microsoft.Maui.Controls.ContentPage;
using Image = Microsoft.Maui.Controls.Image;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command to update a person profile photo.
    /// </summary>
    public class UpdatePersonProfilePhotoCommand : AsyncCommand
    {
        /// <summary>
        /// Gets the originating page.
        /// </summary>
        /// <value>The originating page.</value>
        public Page OriginatingPage { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatePersonProfilePhotoCommand"/> class.
        /// </summary>
        /// <param name="originatingPage">The originating page.</param>
        public UpdatePersonProfilePhotoCommand( Page originatingPage = null )
        {
            OriginatingPage = originatingPage;
        }

        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object? parameter )
        {
            // A null parameter means the signed-in person; with nobody signed in it does nothing.
            if ( parameter == null && AppState.Current.CurrentPerson != null )
            {
                await UpdatePersonProfilePhotoInternal( AppState.Current.CurrentPerson.Guid );
            }
            else if ( parameter is Guid personGuid )
            {
                await UpdatePersonProfilePhotoInternal( personGuid );
            }
            else if ( parameter is string personId )
            {
                /* Person guid is passed in directly. Do not resolve to guid. */
                var guid = personId.AsGuidOrNull();

                if ( guid.HasValue )
                {
                    await UpdatePersonProfilePhotoInternal( guid.Value );
                }
            }
            else if ( parameter is UpdatePersonProfilePhotoCommandParameters parameters )
            {
                var photoUrl = await UpdatePersonProfilePhotoInternal( parameters.PersonGuid );

                // The image is updated only when the upload returned a url; failure paths return
                // an empty string.
                if ( parameters.Image != null && photoUrl.IsNotNullOrWhiteSpace() )
                {
                    parameters.Image.Source = photoUrl;
                }
            }
        }

        /// <summary>
        /// Updates the person profile photo internal.
        /// </summary>
        /// <param name="personGuid">The person unique identifier.</param>
        /// <returns></returns>
        private async Task<string?> UpdatePersonProfilePhotoInternal( Guid personGuid )
        {
            // Requires a signed-in person even when updating someone else's photo.
            if ( AppState.Current.CurrentPerson == null )
            {
                await ToastHelper.ShowToastAsync( "You must be logged in to update a profile picture." );

                return string.Empty;
            }

            var photo = await GetPhotoFromLibraryOrCaptureAsync();

            if ( photo == null )
            {
                return string.Empty;
            }

            // Both streams are disposed at the end of the method, after the bytes have been read
            // and uploaded.
            using var fileStream = await photo.OpenReadAsync();
            await Task.Delay( 50 ); /* this appears necessary on Android or the image doesn't show. Without it the crop image screen displays slowly. */
            // Returns null when the user closes the crop sheet without saving.
            using var imageStream = await AskUserToCropPhoto( fileStream, OriginatingPage );

            if ( imageStream == null )
            {
                return string.Empty;
            }

            var apiClient = ApplicationApi.GetClient();
            // Posts to the REST API with filename and person guid as query parameters.
            var request = new RestSharp.RestRequest( "People/UpdatePersonProfilePhoto", RestSharp.Method.POST );
            request.AddQueryParameter( "filename", photo.FileName );
            request.AddQueryParameter( "personGuid", personGuid.ToString() );

            /* The photo is sent as the raw request body. */
            var data = imageStream.ReadBytesToEnd();
            request.AddParameter( "octet/stream", data, RestSharp.ParameterType.RequestBody );

            /* Create a task for the upload. */
            var uploadTask = apiClient.ExecutePostAsync<string>( request );

            /* Await the completion of the upload. */
            var output = await uploadTask;

            // The completion source is never set, so WhenAny always finishes on the upload task.
            var cancelTokenSource = new TaskCompletionSource<bool>();
            await Task.WhenAny( uploadTask, cancelTokenSource.Task );

            if ( output.IsSuccessful )
            {
                await ToastHelper.ShowToastAsync( "Successfully updated the profile picture." );
            }
            else
            {
                // Forbidden gets its own message so the user can tell a permission problem from
                // other failures.
                if ( output.StatusCode == HttpStatusCode.Forbidden )
                {
                    await ToastHelper.ShowToastAsync( "You do not have access to update a profile picture." );
                }
                else
                {
                    await ToastHelper.ShowToastAsync( "There was an error updating the profile picture." );
                }
            }

            // Only the signed-in person's own photo updates cached state, so other people's photos
            // do not replace it.
            if ( personGuid == AppState.Current.CurrentPerson.Guid )
            {
                // Assigned whatever came back, including null after a failed upload.
                AppState.Current.CurrentPersonPhotoUrl = output.Data;
                Models.LocalPersonService.Save( AppState.Current.CurrentPerson );
            }

            return output.Data;
        }

        /// <summary>
        /// Provide action sheet to get photo from library or take a new one.
        /// </summary>
        /// <returns></returns>
        private async Task<FileResult?> GetPhotoFromLibraryOrCaptureAsync()
        {
            /* Open action sheet to decide what kind of upload. */
            var actionSheetResult = await OriginatingPage.DisplayActionSheet( "Upload Photo", "Cancel", null, "Photo Library", "Camera" );

            switch ( actionSheetResult )
            {
                case "Camera":
                    return await GetPhotoFromCaptureAsync();
                case "Photo Library":
                    return await GetPhotoFromLibraryAsync();
            }

            // Cancel or dismissal returns null and ends the update.
            return null;
        }

        /// <summary>
        /// Asks the user to crop image.
        /// </summary>
        /// <param name="imageStream">The image stream.</param>
        /// <param name="originatingPage">The originating page.</param>
        /// <returns></returns>
        private async Task<Stream?> AskUserToCropPhoto( Stream imageStream, Page originatingPage )
        {
            // croppedImage starts as the source stream so an unchanged reference afterwards means
            // Save was not pressed.
            var cropper = new ImageCrop();
            var croppedImage = imageStream;
            cropper.SetImageData( imageStream );
            var page = new ContentPage
            {
                Padding = 0,
                Content = cropper
            };

            // Full screen presentation; the call is awaited until the sheet is closed.
            await originatingPage.ShowCoverSheetAsync( page, new ShowCoverSheetParameters
            {
                SheetTitle = "Crop Profile Photo",
                PrimaryActionButton = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand( async () =>
                    {
                        // The crop is taken at size 1500 before dismissing the sheet.
                        croppedImage = cropper.GetCroppedImageData( 1500 );
                        await cropper.DismissClosestCoverSheetAsync();
                    } )
                },
                ModalPresentationStyle = Enums.ModalPresentationStyle.FullScreen
            }, true, true );

            // Returning null instead of the original stream marks a cancelled crop.
            if ( croppedImage != imageStream )
            {
                return croppedImage;
            }

            return null;
        }

        /// <summary>
        /// Gets the photo from capture.
        /// </summary>
        /// <returns></returns>
        private async Task<FileResult?> GetPhotoFromCaptureAsync()
        {
            // Permissions are checked before capture support, so a user may be prompted even on
            // devices that cannot capture.
            if ( !await EnsureCameraPermissions( OriginatingPage ) )
            {
                return null;
            }

            if ( !MediaPicker.IsCaptureSupported )
            {
                await new ShowToastCommand
                {
                }.ExecuteAsync( new ShowToastParameters
                {
                    Text = "Capturing a photo is unsupported on this device."
                } );

                return null;
            }

            try
            {
                // Capture goes through the platform helper rather than MediaPicker directly.
                return await PlatformUtils.Current.CapturePhotoAsync();
            }
            catch ( Microsoft.Maui.ApplicationModel.PermissionException )
            {
                await new ShowToastCommand
                {
                }.ExecuteAsync( new ShowToastParameters
                {
                    Text = "You have not given this application permission to capture a photo."
                } );

                return null;
            }
        }

        /// <summary>
        /// Gets the photo from library.
        /// </summary>
        /// <returns></returns>
        private async Task<FileResult?> GetPhotoFromLibraryAsync()
        {
            try
            {
                // The permission check is inside the try so its exceptions get the same toasts as
                // the picker.
                if ( !await EnsurePhotoPermissions( OriginatingPage ) )
                {
                    return null;
                }

                return await MediaPicker.PickPhotoAsync();
            }
            catch ( Microsoft.Maui.ApplicationModel.PermissionException )
            {
                await new ShowToastCommand
                {
                }.ExecuteAsync( new ShowToastParameters
                {
                    Text = "You have not given this application permission to capture a photo."
                } );

                return null;
            }
            catch ( Microsoft.Maui.ApplicationModel.FeatureNotSupportedException )
            {
                await new ShowToastCommand
                {
                }.ExecuteAsync( new ShowToastParameters
                {
                    Text = "Capturing a photo is unsupported on this device."
                } );

                return null;
            }
        }

        /// <summary>
        /// Ensures the photo permissions are valid.
        /// </summary>
        /// <param name="page">The page to use when displaying alerts.</param>
        /// <returns>
        /// A task that represents the asynchronous operation and contains <c>true</c> on success; otherwise <c>false</c> on failure.
        /// </returns>
        private Task<bool> EnsurePhotoPermissions( Page page )
        {
            // Android 13 and later (API 33) is treated as needing no storage permission to pick
            // photos; older Android asks for storage read.
            if ( DeviceInfo.Platform == DevicePlatform.Android )
            {
                if ( OperatingSystem.IsAndroidVersionAtLeast( 33 ) )
                {
                    return Task.FromResult( true );
                }

                return EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>( page, "photos" );
            }

            // All other platforms use the Photos permission.
            return EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.Photos>( page, "photos" );
        }

        /// <summary>
        /// Ensures that camera permissions are given.
        /// </summary>
        /// <param name="page">The page to use when displaying alerts.</param>
        /// <returns>
        /// A task that represents the asynchronous operation and contains <c>true</c> on success; otherwise <c>false</c> on failure.
        /// </returns>
        private async Task<bool> EnsureCameraPermissions( Page page )
        {
            // Camera is always required; storage write is additionally required before Android 13.
            if ( !await EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.Camera>( page, "camera" ) )
            {
                return false;
            }

            // This version check does not test the platform, and it is false on non-Android
            // systems, so storage write is also checked there.
            if ( OperatingSystem.IsAndroidVersionAtLeast( 33 ) )
            {
                return true;
            }

            return await EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>( page, "camera" );
        }

        /// <summary>
        /// Ensure that we are able to use the specified permission.
        /// </summary>
        /// <typeparam name="TPermission">The type of the permission to be checked.</typeparam>
        /// <param name="page">The page to use when prompting the user with an alert.</param>
        /// <param name="permissionType">The name of the permission for the text of the alert.</param>
        /// <returns>
        /// A task that represents the asynchronous operation and contains <c>true</c> on success; otherwise <c>false</c> on failure.
        /// </returns>
        private async Task<bool> EnsurePermissions<TPermission>( Page page, string permissionType ) where TPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePermission, new()
        {
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<TPermission>();

            if ( status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted )
            {
                return true;
            }

            // Restricted or other states skip the request and fall through to the denied alert.
            if ( status == Microsoft.Maui.ApplicationModel.PermissionStatus.Unknown ||
                 status == Microsoft.Maui.ApplicationModel.PermissionStatus.Denied )
            {
                // A denial on iOS cannot be asked again from the app, so the user is sent to
                // Settings instead.
                if ( status == Microsoft.Maui.ApplicationModel.PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS )
                {
                    var platformUtils = PlatformUtils.Current;

                    if ( platformUtils.CanOpenApplicationSettings )
                    {
                        if ( await page.DisplayAlert( "Permission Required", "You need to grant permissions from the Settings application. Would you like to go there now?", "Yes", "No" ) )
                        {
                            await platformUtils.OpenApplicationSettingsAsync();
                        }
                    }
                    else
                    {
                        await page.DisplayAlert( "Permission Required", "You need to grant permissions from the Settings application.", "OK" );
                    }

                    // Returns false even if the user opened Settings; the new permission only
                    // counts on the next try.
                    return false;
                }

                status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<TPermission>();
            }

            if ( status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted )
            {
                return true;
            }

            // permissionType is only used to word this alert.
            await page.DisplayAlert( "Permission denied", $"You need to grant access to your {permissionType} in order to update your profile picture.", "OK" );
            return false;
        }
    }
}

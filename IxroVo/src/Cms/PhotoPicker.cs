/*
 * Provides a form field that shows a square photo thumbnail or a placeholder icon beside an
 * upload/replace button and a remove button, all bound to the control's own ImageSource. Pressing
 * upload asks for Camera or Photo Library, reads the chosen photo's bytes and posts them to the
 * server as a temporary file. It then stores the file name and the Guid from the response, and
 * points ImageSource at an image URL built from the app's base URL and that Guid. Any change to
 * ImageSource, from an upload or a removal, raises change notifications so the thumbnail, button
 * text and remove-button visibility refresh through bindings. Validation can fail only when
 * IsRequired is set and ImageSource is null, and both validate methods raise ValidationUpdated
 * with their result.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;
using FluentValidation.Results;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

using Newtonsoft.Json.Linq;

using RestSharp;

using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// A control for a photo control that reads, writes, and updates it's data from multiple sources.
    /// </summary>
    public class PhotoPicker : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        #region Bindable Properties

        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ), typeof( string ), typeof( PhotoPicker ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// The is required property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( PhotoPicker ), false, BindingMode.TwoWay );

        /// <summary>
        /// The file type unique identifier property.
        /// </summary>
        public static readonly BindableProperty FileTypeGuidProperty = BindableProperty.Create( nameof( FileTypeGuid ), typeof( Guid ), typeof( PhotoPicker ), "C1142570-8CD6-4A20-83B1-ACB47C1CD377".AsGuid(), BindingMode.TwoWay );

        /// <summary>
        /// The image source property.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create( nameof( ImageSource ), typeof( string ), typeof( PhotoPicker ), null, BindingMode.TwoWay, propertyChanged: OnImageSourceChanged );

        /// <summary>
        /// The stored image unique identifier property.
        /// </summary>
        public static readonly BindableProperty StoredImageGuidProperty = BindableProperty.Create( nameof( StoredImageGuid ), typeof( Guid ), typeof( PhotoPicker ), null, BindingMode.TwoWay );

        /// <summary>
        /// The photo file name property.
        /// </summary>
        public static readonly BindableProperty PhotoFileNameProperty = BindableProperty.Create( nameof( PhotoFileName ), typeof( string ), typeof( PhotoPicker ), null, BindingMode.TwoWay );

        /// <summary>
        /// The unlabeled property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( PhotoPicker ), false, BindingMode.TwoWay );

        #endregion Bindable Properties

        #region Private Fields

        /// <summary>
        /// Keeps the built layout so UploadPhotoAsync can put it back after swapping Content for an
        /// activity indicator.
        /// </summary>
        private Grid _grid;

        #endregion Private Fields

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this field is unlabeled.
        /// </summary>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// Gets or sets the file type unique identifier used when uploading.
        /// </summary>
        public Guid FileTypeGuid
        {
            get => ( Guid ) GetValue( FileTypeGuidProperty );
            set => SetValue( FileTypeGuidProperty, value );
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        public string ImageSource
        {
            get => ( string ) GetValue( ImageSourceProperty );
            set => SetValue( ImageSourceProperty, value );
        }

        /// <summary>
        /// Gets a value indicating whether the remove button is visible.
        /// </summary>
        public bool IsRemoveButtonVisible => ImageSource.IsNotNullOrWhiteSpace();

        /// <summary>
        /// Gets the text of the upload button.
        /// </summary>
        public string UploadOrReplaceText
        {
            get
            {
                // With no image source the button offers to upload; once an image source is set it
                // offers to replace instead.
                if ( !ImageSource.IsNotNullOrWhiteSpace() )
                {
                    return "Upload Photo";
                }

                return "Replace Photo";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a photo is required.
        /// </summary>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// Gets or sets the file name of the uploaded photo.
        /// </summary>
        public string PhotoFileName
        {
            get => ( string ) GetValue( PhotoFileNameProperty );
            set => SetValue( PhotoFileNameProperty, value );
        }

        /// <summary>
        /// Gets or sets the unique identifier of the stored image.
        /// </summary>
        public Guid StoredImageGuid
        {
            get => ( Guid ) GetValue( StoredImageGuidProperty );
            set => SetValue( StoredImageGuidProperty, value );
        }

        /// <inheritdoc/>
        public bool IsIndividualLayoutRequired => false;

        /// <inheritdoc/>
        public bool IsBareField => true;

        /// <inheritdoc/>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

        /// <inheritdoc/>
        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs when the validation state has been updated.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        #endregion Events

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PhotoPicker"/> class.
        /// </summary>
        public PhotoPicker()
        {
            // The visual tree is built once here. Later state changes reach it through bindings to
            // this instance, except during an upload, when Content is swapped directly.
            LoadContent();
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Called when the image source has changed.
        /// </summary>
        private static void OnImageSourceChanged( BindableObject bindable, object oldValue, object newValue )
        {
            // Static callback for the bindable property; the type test ignores any other bindable
            // object.
            if ( bindable is PhotoPicker picker )
            {
                // IsRemoveButtonVisible and UploadOrReplaceText are computed and have no bindable
                // property of their own. These notifications are what make their bindings re-read
                // them; StoredImageGuid is announced as well.
                picker.OnPropertyChanged( nameof( IsRemoveButtonVisible ) );
                picker.OnPropertyChanged( nameof( UploadOrReplaceText ) );
                picker.OnPropertyChanged( nameof( StoredImageGuid ) );
            }
        }

        /// <summary>
        /// Gets the validator for this field.
        /// </summary>
        protected virtual InlineValidator<PhotoPicker> GetValidator()
        {
            // A new validator is built on every call, so the message uses the Label value current
            // at validation time. Subclasses can override this to add rules.
            var validator = new InlineValidator<PhotoPicker>();

            // The rule runs only while IsRequired is true and rejects a null ImageSource. Removing
            // the photo sets ImageSource to null, so a required picker fails validation after a
            // removal.
            validator.RuleFor( x => x.ImageSource )
                .NotNull()
                .When( x => x.IsRequired )
                .WithMessage( Label + " is required." );

            return validator;
        }

        /// <inheritdoc/>
        public ValidationResult Validate()
        {
            var result = GetValidator().Validate( this );

            // The event is raised for valid and invalid results alike, with this control as the
            // field.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <inheritdoc/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            // Works like Validate but passes the cancellation token on. ValidationUpdated is
            // raised only if validation completes without throwing.
            var result = await GetValidator().ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Asks the user to confirm removing the photo.
        /// </summary>
        private async Task DisplayRemovePhotoActionSheetAsync()
        {
            // The destructive button text doubles as the confirmation value. Cancel or a dismissed
            // sheet returns something else and leaves the photo in place.
            var action = await this.GetXamPage().DisplayActionSheet( "Remove Photo", "Cancel", "Remove Photo", Array.Empty<string>() );

            if ( action == "Remove Photo" )
            {
                // Through OnImageSourceChanged and the bindings, the border falls back to the
                // icon, the remove button hides and the button text reverts to upload.
                ImageSource = null;
            }
        }

        /// <summary>
        /// Asks the user where to get the photo from and uploads it.
        /// </summary>
        private async Task DisplayUploadPhotoActionSheetAsync()
        {
            // Only the two option strings are matched below.
            var action = await this.GetXamPage().DisplayActionSheet( "Upload Photo", "Cancel", null, "Photo Library", "Camera" );
            FileResult photo;

            // Any other result, including Cancel or a dismissed sheet, leaves without uploading.
            switch ( action )
            {
                case "Camera":
                    photo = await GetPhotoFromCaptureAsync();
                    break;

                case "Photo Library":
                    photo = await GetPhotoFromLibraryAsync();
                    break;

                default:
                    return;
            }

            // Both photo sources return null after showing a toast when capture is unsupported or
            // permission is denied, and when the picker yields no photo.
            if ( photo == null )
            {
                return;
            }

            await UploadPhotoAsync( photo );
        }

        /// <summary>
        /// Captures a photo with the camera.
        /// </summary>
        private async Task<FileResult> GetPhotoFromCaptureAsync()
        {
            // Capture support is checked before any call is made. The library path instead relies
            // on catching FeatureNotSupportedException.
            if ( !MediaPicker.IsCaptureSupported )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = "Capturing a photo is unsupported on this device."
                } );

                return null;
            }

            try
            {
                // Capture goes through PlatformUtils rather than MediaPicker. Only
                // PermissionException is handled here, so any other exception propagates to the
                // command that started the flow.
                return await PlatformUtils.Current.CapturePhotoAsync( null );
            }
            catch ( PermissionException )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = "You have not given this application permission to capture a photo."
                } );

                return null;
            }
        }

        /// <summary>
        /// Picks a photo from the photo library.
        /// </summary>
        private async Task<FileResult> GetPhotoFromLibraryAsync()
        {
            try
            {
                // Picks with default options. Permission and unsupported-feature errors become a
                // toast and a null result.
                return await MediaPicker.PickPhotoAsync( null );
            }
            catch ( PermissionException )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = "You have not given this application permission to capture a photo."
                } );

                return null;
            }
            catch ( FeatureNotSupportedException )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = "Capturing a photo is unsupported on this device."
                } );

                return null;
            }
        }

        /// <summary>
        /// Builds the content of the control.
        /// </summary>
        private void LoadContent()
        {
            // The thumbnail is a fixed 68x68 square stretched to fill, matching the 68x68
            // placeholder icon, so the bordered area keeps its size whichever one is shown.
            var image = new Image
            {
                Ratio = "1:1",
                WidthRequest = 68,
                HeightRequest = 68,
                Aspect = Aspect.Fill,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "text-interface-strong", true );

            // The binding source is this control itself rather than the BindingContext, so these
            // bindings work whatever context the hosting page sets. The same holds for the other
            // bindings below.
            image.SetBinding( Image.SourceProperty, new Binding( nameof( ImageSource ), BindingMode.Default, null, null, null, this ) );

            var uploadPhotoIcon = new Icon
            {
                IconClass = "image",
                FontSize = 24,
                WidthRequest = 68,
                HeightRequest = 68,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "text-interface-strong", true );

            var photoBorder = new StyledBorderView().AddCssClass( "p-4 bg-interface-soft rounded", true );

            // The converter chooses the border's content: a non-blank ImageSource shows the image,
            // otherwise the icon. Both views are created once and reused on every switch.
            photoBorder.SetBinding( Border.ContentProperty, new Binding( nameof( ImageSource ),
                BindingMode.Default,
                new CustomValueConverter<string, View>( source => !source.IsNullOrWhiteSpace() ? image : uploadPhotoIcon ),
                null,
                null,
                this ) );

            // Starts the source choice, photo retrieval and upload sequence.
            var uploadButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Command = new AsyncCommand( async () => await DisplayUploadPhotoActionSheetAsync(), null )
            };

            uploadButton.WidthRequest = 132;
            uploadButton.HeightRequest = 54;

            var styledUploadButton = uploadButton.AddCssClass( "btn btn-primary upload-photo p-16", true );

            // The text follows UploadOrReplaceText and changes only when OnImageSourceChanged
            // raises its notification.
            styledUploadButton.SetBinding( Button.TextProperty, new Binding( nameof( UploadOrReplaceText ), BindingMode.Default, null, null, null, this ) );

            var removeButton = new StyledBorderView
            {
                Content = new Icon
                {
                    IconClass = "fa fa-times",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 22
                }.AddCssClass( "text-danger-strong", true ),
                HeightRequest = 54,
                WidthRequest = 54
            }.AddCssClass( "bg-danger-soft p-16 rounded", true );

            // Shown only while there is an image source to remove.
            removeButton.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( IsRemoveButtonVisible ), BindingMode.Default, null, null, null, this ) );

            // The remove control is a border, not a button, so taps reach the confirmation sheet
            // through a gesture recognizer.
            var removeTapGesture = new TapGestureRecognizer
            {
                Command = new AsyncCommand( DisplayRemovePhotoActionSheetAsync, null )
            };

            removeButton.GestureRecognizers.Add( removeTapGesture );

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            buttonLayout.Children.Add( styledUploadButton );
            buttonLayout.Children.Add( removeButton );

            var styledButtonLayout = buttonLayout.AddCssClass( "spacing-8", true );

            var grid = new Grid();

            // Two auto-sized columns, with the thumbnail in column 0 and the buttons in column 1.
            grid.ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );
            grid.ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );

            var styledGrid = grid.AddCssClass( "photo-picker-layout gap-column-24", true );

            styledGrid.Add( photoBorder, 0, 0 );
            styledGrid.Add( styledButtonLayout, 1, 0 );

            // Stored before it becomes the content so each exit from UploadPhotoAsync can restore
            // the same instance.
            _grid = styledGrid;
            Content = styledGrid;
        }

        /// <summary>
        /// Uploads the photo to the server as a temporary file.
        /// </summary>
        private async Task UploadPhotoAsync( FileResult photo )
        {
            // The caller already filters out null; this guards direct calls.
            if ( photo == null )
            {
                return;
            }

            // The whole layout is replaced by a spinner while reading and uploading. Each handled
            // exit below puts _grid back.
            Content = new ActivityIndicator();

            byte[] fileBytes;

            try
            {
                using ( var stream = await photo.OpenReadAsync() )
                {
                    // The entire photo is loaded into memory before the request is built.
                    fileBytes = stream.ReadBytesToEnd();
                }
            }
            catch
            {
                // The layout is restored before rethrowing, so the caller still sees the read
                // error without being left on the spinner.
                Content = _grid;
                throw;
            }

            // The query parameters mark the upload as a binary, temporary file of the given file
            // type. true.ToString() sends "True".
            var request = new RestRequest( "ImageUploader.ashx", Method.POST );

            request.AddQueryParameter( "isBinaryFile", true.ToString() );
            request.AddQueryParameter( "isTemporary", true.ToString() );
            request.AddQueryParameter( "fileTypeGuid", FileTypeGuid.ToString() );

            var fileName = photo.FileName;

            // Sent as the multipart field "file", with the picker's original file name and content
            // type.
            request.AddFile( "file", fileBytes, fileName, photo.ContentType );

            // The default token means the upload cannot be cancelled once it starts.
            var response = await ApplicationApi.GetRockClient().ExecuteAsync( request, default( CancellationToken ) );

            // A non-empty ErrorMessage from the client takes priority. Otherwise a 403 response
            // shows the authorization message, and any other failure, such as a 500, shows the
            // generic message.
            if ( !response.IsSuccessful )
            {
                var message = "An error occurred while trying to upload the image.";

                if ( response.StatusCode == HttpStatusCode.Forbidden )
                {
                    message = "You are not authorized to upload this file type.";
                }

                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = response.ErrorMessage.IsNotNullOrWhiteSpace() ? response.ErrorMessage : message
                } );

                Content = _grid;

                return;
            }

            // Set before the response is parsed, so it keeps the new name even if parsing below
            // throws.
            PhotoFileName = fileName;

            try
            {
                // Expects a JSON object with a Guid property. A missing property or a value that
                // is not a Guid makes the cast throw, which restores the layout and rethrows.
                var json = JObject.Parse( response.Content );

                StoredImageGuid = ( Guid ) json.GetValue( "Guid" );
            }
            catch
            {
                Content = _grid;
                throw;
            }

            // The URL is the base URL followed by /GetImage.ashx and a Guid query parameter, using
            // the Guid's default hyphenated format.
            var imageUrl = $"{AppState.Current.BaseUrl}/GetImage.ashx?Guid={StoredImageGuid}";

            // Setting ImageSource raises the change notifications, so the thumbnail binding loads
            // the new URL and the buttons switch to the replace state.
            ImageSource = imageUrl;

            // The layout is restored on the dispatcher after a 15 ms delay, following the
            // ImageSource change, so the spinner stays until then.
            Dispatcher.Dispatch( async () =>
            {
                await Task.Delay( 15 );
                Content = _grid;
            } );
        }

        #endregion Methods
    }
}

/*
 * A form field view lets the user pick a file on the device, uploads it to the server and keeps
 * the returned stored file identifier so the field can be validated. LoadContent builds the layout
 * once the view gets a parent. It binds the preview frame, the button text and the delete icon to
 * a private view model. That view model's UploadedFile is the one piece of state they share.
 * Tapping the button runs GetFile and then the upload, which shows a spinner, posts the bytes
 * through the REST client and puts the saved grid back on each handled outcome. Validation
 * requires an uploaded file only when IsRequired is set, and it raises ValidationUpdated on every
 * run.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using RestSharp;
using IxroVo.Commands;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using static Rock.ExtensionMethods;
using Grid = Microsoft.Maui.Controls.Grid;

namespace IxroVo.Cms
{
    public class FilePicker : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        public bool Unlabeled
        {
            get { return ( bool ) GetValue( UnlabeledProperty ); }
            set { SetValue( UnlabeledProperty, value ); }
        }

        /// <summary>
        /// Sent as the fileTypeGuid query parameter with each upload request, so it decides how the
        /// server classifies the stored file.
        /// </summary>
        public Guid FileTypeGuid
        {
            get { return ( Guid ) GetValue( FileTypeGuidProperty ); }
            set { SetValue( FileTypeGuidProperty, value ); }
        }

        /// <summary>
        /// Picks the filter handed to the platform file picker; GetFilePickerFileType maps Image,
        /// PDF and Video to built-in picker types, while All leaves the picker unfiltered.
        /// </summary>
        public enum FileSelectMode
        {
            /// <summary>
            /// We show only image files.
            /// </summary>
            Image,

            /// <summary>
            /// We show only video files.
            /// </summary>
            Video,
            
            /// <summary>
            /// We show only pdf files.
            /// </summary>
            PDF,
            
            /// <summary>
            /// We show all files.
            /// </summary>
            All
        }

        /// <summary>
        /// Inclusive limit in bytes: a file of exactly 20,000,000 bytes passes and one of
        /// 20,000,001 is rejected with a toast. The check runs after the file has been read into
        /// memory but before any network call. This is a plain property, so it can't be bound.
        /// </summary>
        public int MaxByteSize { get; set; } = 20000000;

        /// <summary>
        /// The default of All means GetFile never sets PickOptions.FileTypes.
        /// </summary>
        public FileSelectMode SelectMode { get; set; } = FileSelectMode.All;

        /// <summary>
        /// Keeps the layout built by LoadContent so the upload can put it back after it temporarily
        /// replaces Content with an activity indicator.
        /// </summary>
        private Grid _grid;

        /// <summary>
        /// Binding source for the preview, the button text and the delete icon created in
        /// LoadContent; one instance per control.
        /// </summary>
        internal class InternalViewModel : ViewModelBindableObject
        {
            public UploadedFileViewModel UploadedFile
            {
                get => GetValue<UploadedFileViewModel>();
                set
                {
                    // IsFileUploaded and UploadOrReplaceText have no storage of their own, so
                    // change events are raised for them here. Without this, the bound views would
                    // not refresh. The events fire even when one file replaces another and
                    // IsFileUploaded stays true, so the preview is rebuilt with the new name.
                    SetValue( value );
                    OnPropertyChanged( nameof( IsFileUploaded ) );
                    OnPropertyChanged( nameof( UploadOrReplaceText ) );
                }
            }

            public string UploadOrReplaceText
            {
                get { return IsFileUploaded ? "Replace File" : "Upload File"; }
            }

            public bool IsFileUploaded
            {
                get { return UploadedFile != null; }
            }
        }

        internal class UploadedFileViewModel : ViewModelBindableObject
        {
            public string FileName
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Filled from the "Guid" member of the server's JSON response; this identifier, not
            /// the file bytes, is what the field holds after upload.
            /// </summary>
            public Guid StoredFileGuid
            {
                get => GetValue<Guid>();
                set => SetValue( value );
            }
        }

        private InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// Exposes the view model's value on the control itself so the validator's RuleFor
        /// expression can target it.
        /// </summary>
        internal UploadedFileViewModel UploadedFile
        {
            get { return _viewModel.UploadedFile; }
            set { _viewModel.UploadedFile = value; }
        }

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof( Label ),
            typeof( string ),
            typeof( FilePicker ),
            string.Empty,
            defaultBindingMode: BindingMode.TwoWay );

        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create(
            nameof( IsRequired ),
            typeof( bool ),
            typeof( FilePicker ),
            false,
            defaultBindingMode: BindingMode.TwoWay );

        /// <summary>
        /// The default is parsed from the string literal with AsGuid when the property is
        /// registered.
        /// </summary>
        public static readonly BindableProperty FileTypeGuidProperty = BindableProperty.Create( nameof( FileTypeGuid ),
            typeof( Guid ),
            typeof( FilePicker ),
            "C1142570-8CD6-4A20-83B1-ACB47C1CD377".AsGuid(),
            defaultBindingMode: BindingMode.TwoWay );

        public bool IsRequired
        {
            get { return ( bool ) GetValue( IsRequiredProperty ); }
            set { SetValue( IsRequiredProperty, value ); }
        }

        public string Label
        {
            get { return ( string ) GetValue( LabelProperty ); }
            set { SetValue( LabelProperty, value ); }
        }

        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create(
            nameof( Unlabeled ),
            typeof( bool ),
            typeof( FilePicker ),
            false,
            defaultBindingMode: BindingMode.TwoWay );

        /// <summary>
        /// This event is triggered when the <see cref="IsValid"/> state changes
        /// either to pass or fail.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Create the validator rules for this instance of the control.
        /// </summary>
        /// <returns>A configured instance of <see cref="InlineValidator{T}"/>.</returns>
        protected virtual InlineValidator<FilePicker> GetValidator()
        {
            var validator = new InlineValidator<FilePicker>();

            // A null UploadedFile fails only while IsRequired is true. The message interpolates
            // Label when GetValidator runs, and each validation builds a new validator, so the
            // message reflects the current label.
            validator
                .RuleFor( x => x.UploadedFile )
                .NotNull()
                .When( x => x.IsRequired )
                .WithMessage( $"{Label} is required." );

            return validator;
        }

        /// <summary>
        /// Validates the value and returns <c>true</c> if the control's value is valid,
        /// se it returns <c>false</c> to indicate a validation failure.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object that describes the result of the validation.</returns>
        public ValidationResult Validate()
        {
            var validator = GetValidator();
            var result = validator.Validate( this );

            // Raised on every call, whether validation passed or failed, so listeners can clear
            // earlier errors too.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Validates the value and returns <c>true</c> if the control's value is valid,
        /// se it returns <c>false</c> to indicate a validation failure.
        /// </summary>
        /// <param name="cancellation">An optional cancellation token that will abort the validation.</param>
        /// <returns>A <see cref="ValidationResult"/> object that describes the result of the validation.</returns>
        public async Task<ValidationResult> ValidateAsync( global::System.Threading.CancellationToken cancellation = default( global::System.Threading.CancellationToken ) )
        {
            var validator = GetValidator();
            var result = await validator.ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Each attach to a non-null parent rebuilds the whole layout and replaces _grid;
            // detaching leaves the current content untouched.
            if ( Parent != null )
            {
                LoadContent();
            }
        }

        private async Task DisplayRemoveFileActionSheetAsync()
        {
            var page = this.GetXamPage();
            // The returned value is the tapped button's text. Only the destructive "Remove File"
            // choice clears the file; Cancel or dismissing the sheet gives another value and keeps
            // it.
            var result = await page.DisplayActionSheet( "Remove File", "Cancel", "Remove File" );
            if ( result == "Remove File" )
            {
                // Setting null flips IsFileUploaded, so the preview reverts to the empty look and
                // the delete icon hides; nothing is sent to the server.
                _viewModel.UploadedFile = null;
            }
        }

        private async Task UploadFileAsync()
        {
            var file = await GetFile();

            // Null means the picker was cancelled or permission was refused; either way the
            // current file stays.
            if ( file == null )
            {
                return;
            }

            await UploadFileAsync( file );
        }

        private FilePickerFileType GetFilePickerFileType( FileSelectMode selectMode )
        {
            switch ( selectMode )
            {
                case FileSelectMode.Image:
                    return FilePickerFileType.Images;
                case FileSelectMode.PDF:
                    return FilePickerFileType.Pdf;
                case FileSelectMode.Video:
                    return FilePickerFileType.Videos;
                // FileSelectMode.All lands here, but GetFile skips this method for All, so this
                // null is never assigned to the picker options.
                default:
                    return null;
            }
        }

        private async Task<FileResult> GetFile()
        {
            /* We're asking the user to pick a file, if we haven't been
            granted permission, this will throw PermissionException */
            try
            {
                var pickOptions = new PickOptions();

                if ( SelectMode != FileSelectMode.All )
                {
                    // For All, FileTypes is left unset, which lets the picker offer any file.
                    pickOptions.FileTypes = GetFilePickerFileType( SelectMode );
                }

                return await Microsoft.Maui.Storage.FilePicker.PickAsync( pickOptions );
            }
            catch ( PermissionException )
            {
                // The toast replaces the exception for the user, and the null return is treated by
                // the caller the same as a cancelled pick.
                await new ShowToastCommand().ExecuteAsync(
                    new ShowToastParameters()
                    {
                        Text = "You have not given this application permission to select a file."
                    } );

                return null;
            }
        }

        /// <summary>
        /// Gets the uploaded display frame with a file icon.
        /// </summary>
        /// <param name="fileUploaded">When <c>true</c> one color scheme will be used, otherwise the other.</param>
        /// <returns>A Microsoft.Maui.IView that represents the visuals of this object.</returns>
        private IView GetUploadedDisplayFrame( bool fileUploaded )
        {
            // A solid icon marks a held file, and the regular outline marks an empty field.
            var uploadIcon = new Icon
            {
                FontSize = 24,
                IconClass = "file-alt",
                IconFamily = fileUploaded ? IconFamily.Solid : IconFamily.Regular,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var uploadIconHolder = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "spacing-4" );

            uploadIconHolder.Add( uploadIcon );

            var frame = new StyledBorderView
            {
                Content = uploadIconHolder,
                HeightRequest = 76,
                WidthRequest = 76
            }.AddCssClass( "p-4 rounded" );

            // Only this branch reads _viewModel.UploadedFile. The converter passes IsFileUploaded,
            // so this branch runs only when that value is non-null.
            if ( fileUploaded )
            {
                var labelOfFile = new Label().AddCssClass( "text-info-strong caption2" );
                labelOfFile.Text = TruncateFileName( _viewModel.UploadedFile.FileName );
                uploadIconHolder.Add( labelOfFile );

                frame.AddCssClass( "bg-info-soft" );
                uploadIcon.AddCssClass( "text-info-strong" );
            }
            else
            {
                uploadIcon.AddCssClass( "text-interface-strong" );
                frame.AddCssClass( "bg-interface-soft" );
            }

            return frame;
        }

        private string TruncateFileName( string fileName )
        {
            // Names of five characters or fewer are shown unchanged; fileName must not be null,
            // since Length is read first.
            if ( fileName.Length <= 5 )
            {
                return fileName;
            }

            string leftSide;
            string rightSide;
            var extension = Path.GetExtension( fileName );
            // The range slice drops the extension and its dot. A name without an extension gets an
            // empty extension from GetExtension, so the slice keeps the whole name.
            var fileWithoutExtension = fileName[..^extension.Length];

            // Short stems are returned whole; for example, "abc.jpg" has stem "abc" of length 3
            // and is shown as is.
            if ( fileWithoutExtension.Length <= 4 )
            {
                return fileName;
            }

            // The first three stem characters and the last one are kept. For example,
            // "photograph.jpeg" has stem "photograph" and becomes "pho" + ".." + "h" + ".jpeg" =
            // "pho..h.jpeg".
            leftSide = fileWithoutExtension[0..3];
            rightSide = fileWithoutExtension[^1..];

            return $"{leftSide}..{rightSide}{extension}";
        }

        private void LoadContent()
        {
            var uploadedDisplayFrameControl = new ContentView();
            // The converter builds a fresh preview frame each time IsFileUploaded is raised, so
            // the preview follows the view model with no manual refresh.
            uploadedDisplayFrameControl.SetBinding( ContentView.ContentProperty, new Microsoft.Maui.Controls.Binding( nameof( InternalViewModel.IsFileUploaded ), converter: new CustomValueConverter<bool, IView>( x => GetUploadedDisplayFrame( x ) ), source: _viewModel ) );

            var uploadButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Command = new AsyncCommand( UploadFileAsync ),
                WidthRequest = 132,
                HeightRequest = 54
            }.AddCssClass( "btn btn-primary upload-photo p-16" );

            // Bound text switches between "Upload File" and "Replace File" as UploadedFile
            // changes.
            uploadButton.SetBinding( Button.TextProperty, new Microsoft.Maui.Controls.Binding( nameof( InternalViewModel.UploadOrReplaceText ), source: _viewModel ) );

            var deletionIcon = new Icon
            {
                IconClass = "fa fa-times",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 22
            } .AddCssClass( "text-danger-strong" );

            var deleteIconFrame = new StyledBorderView
            {
                Content = deletionIcon,
                HeightRequest = 54,
                WidthRequest = 54
            }.AddCssClass( "bg-danger-soft p-16 rounded" );
            
             // The delete icon appears only while a file is held.
             deleteIconFrame
                .SetBinding( IsVisibleProperty, new Microsoft.Maui.Controls.Binding( nameof( InternalViewModel.IsFileUploaded ), source: _viewModel ) );

            // A tap opens a confirmation sheet instead of clearing the file straight away.
            var deleteTapGestureEvent = new TapGestureRecognizer
            {
                Command = new AsyncCommand( DisplayRemoveFileActionSheetAsync )
            };

            deleteIconFrame.GestureRecognizers.Add( deleteTapGestureEvent );


            var buttonHolder = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    uploadButton,
                    deleteIconFrame
                }
            }.AddCssClass( "spacing-8" );


            // Create a grid that will be the content of our control.
            var grid = new Grid();
            // Two auto-width columns: the preview frame sits in column 0 and the buttons in column
            // 1.
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );
            grid.AddCssClass( "photo-picker-layout gap-column-24" );

            grid.Add( uploadedDisplayFrameControl, 0, 0 );
            grid.Add( buttonHolder, 1, 0 );

            // Saved for UploadFileAsync, which sets Content back to this grid after showing the
            // spinner.
            _grid = grid;

            Content = grid;
        }

        private async Task UploadFileAsync( FileResult file )
        {
            if ( file == null )
            {
                return;
            }

            // The spinner replaces the whole layout while the file is read and posted, so the
            // upload and delete controls can't be tapped in the meantime.
            Content = new ActivityIndicator();

            byte[] bytes;
            using ( var stream = await file.OpenReadAsync() )
            {
                bytes = stream.ReadBytesToEnd();
            }

            var extension = Path.GetExtension( file.FileName ).ToLower();

            // The lowercased extension is compared exactly. ".jpg" and ".png" go to the image
            // handler, and everything else, ".jpeg" included, goes to the file handler. For
            // example, "Scan.PNG" gives ".png" and uses ImageUploader.ashx.
            var uploadHandler = extension == ".jpg" || extension == ".png" ? "ImageUploader.ashx" : "FileUploader.ashx";

            var restRequest = new RestRequest( $"{uploadHandler}", Method.POST );

            // Query flags mark the upload as binary and temporary, and they carry the configured
            // FileTypeGuid.
            restRequest.AddQueryParameter( "isBinaryFile", "True" );
            restRequest.AddQueryParameter( "isTemporary", "True" );
            restRequest.AddQueryParameter( "fileTypeGuid", FileTypeGuid.ToString() );
            // The full byte array is attached as the multipart field "file", with the picked
            // file's name and content type.
            restRequest.AddFile( "file", bytes, file.FileName, file.ContentType );

            if ( bytes.Length > MaxByteSize )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters() { Text = "This file exceeds the maximum allowed file size." } );

                // Content is restored so the user can pick a smaller file; the current
                // UploadedFile is left as it was.
                Content = _grid;
                return;
            }

            var response = await IxroVo.RestServices.ApplicationApi.GetRockClient().ExecuteAsync( restRequest );

            if ( !response.IsSuccessful )
            {
                var errorMessage = "An error occurred trying to upload the file.";

                // Forbidden gets its own wording. Either default text is shown only when the
                // response's ErrorMessage is blank; otherwise that message is shown.
                if ( response.StatusCode == HttpStatusCode.Forbidden )
                {
                    errorMessage = "You are not authorized to upload this file type.";
                }

                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters() { Text = response.ErrorMessage.IsNotNullOrWhiteSpace() ? response.ErrorMessage : errorMessage } );

                Content = _grid;
                return;
            }

            // The response body is parsed as a JSON object, and its "Guid" member becomes
            // StoredFileGuid.
            var result = JObject.Parse( response.Content );

            // A new view model instance replaces any earlier file, and the setter pushes the
            // change to every binding.
            _viewModel.UploadedFile = new UploadedFileViewModel
            {
                FileName = file.FileName,
                StoredFileGuid = ( Guid ) result.GetValue( "Guid" )
            };

            // Putting the saved grid back shows the rebuilt preview with the truncated file name
            // and the "Replace File" text.
            Content = _grid;
        }



        #region Custom rock conditional layout
        /// <summary>
        /// Gets the custom layout options to be applied when the field is in a group and not
        /// expanded to fields the entire grid.
        /// </summary>
        public bool IsIndividualLayoutRequired => false;

        /// <summary>
        /// Set to <c>true</c> to have all dynamic elements removed from the field. This is
        /// used when this field is placed in a horizontal or conditional layout so any extra
        /// UI elements would clog the interface.
        /// </summary>
        public bool IsBareField => true;

        /// <summary>
        /// Gets the custom layout options to be applied when the field is in a group and
        /// expanded to fields the entire grid.
        /// </summary>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

        /// <summary>
        /// Gets the custom layout options to be applied when the field is not in a group.
        /// </summary>
        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;
        #endregion
    }
}

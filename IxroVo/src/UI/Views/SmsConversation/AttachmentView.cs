using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVo.UI.Views.SmsConversation;

/// <summary>
/// Displays an attachment in the conversation.
/// </summary>
/// <seealso cref="Microsoft.Maui.Controls.ContentView" />
internal class AttachmentView : ContentView
{
    /// <summary>
    /// The attachment property
    /// </summary>
    public static readonly BindableProperty AttachmentProperty =
        BindableProperty.Create( nameof( Attachment ),
            typeof( ConversationAttachmentBag ),
            typeof( AttachmentView ),
            null,
            propertyChanged: AttachmentPropertyChanged );

    /// <summary>
    /// The document text color property
    /// </summary>
    public static readonly BindableProperty DocumentTextColorProperty =
        BindableProperty.Create( nameof( DocumentTextColor ),
            typeof( Color ),
            typeof( AttachmentView ),
            Colors.White );

    /// <summary>
    /// The document border color property
    /// </summary>
    public static readonly BindableProperty DocumentBorderColorProperty =
        BindableProperty.Create( nameof( DocumentBorderColor ),
            typeof( Color ),
            typeof( AttachmentView ),
            Colors.White );

    /// <summary>
    /// The document background color property
    /// </summary>
    public static readonly BindableProperty DocumentBackgroundColorProperty =
        BindableProperty.Create( nameof( DocumentBackgroundColor ),
            typeof( Color ),
            typeof( AttachmentView ),
            Colors.Transparent );

    /// <summary>
    /// The file icon converter
    /// </summary>
    private static readonly IValueConverter _fileIconConverter = new CustomValueConverter<string, string>( filename =>
    {
        // A null name, from a missing attachment or an unset binding path, shows the generic
        // "file" icon.
        if ( filename == null )
        {
            return "file";
        }

        // GetExtension returns an empty string for a name with no dot, which is not a key, so such
        // files fall back to "file". Lower-casing makes "REPORT.PDF" map to "file-pdf".
        var fileExtension = Path.GetExtension( filename )?.ToLower();
        if ( fileExtension == null || !_fileIconCache.ContainsKey( fileExtension ) )
        {
            return "file";
        }
        else
        {
            // Only extensions listed in _fileIconCache get a specific icon; any other extension
            // gets "file". The dictionary keys include the leading dot to match what GetExtension
            // returns.
            return _fileIconCache[ fileExtension ];
        }
    } );

    /// <summary>
    /// The icon classes to use for each known file extension.
    /// </summary>
    private static readonly Dictionary<string, string> _fileIconCache = new Dictionary<string, string>
    {
        [".doc"] = "file-word",
        [".docx"] = "file-word",
        [".xls"] = "file-excel",
        [".xlsx"] = "file-excel",
        [".ppt"] = "file-powerpoint",
        [".pptx"] = "file-powerpoint",
        [".mp4"] = "file-video",
        [".m4v"] = "file-video",
        [".mp3"] = "file-audio",
        [".wav"] = "file-audio",
        [".pdf"] = "file-pdf",
        [".zip"] = "file-archive"
    };

    /// <summary>
    /// The image view that is displayed if the attachment is an image
    /// </summary>
    private readonly View _imageView;

    /// <summary>
    /// The document view that is displayed if the attachment is not an image
    /// </summary>
    private readonly View _documentView;

    /// <summary>
    /// Gets or sets the attachment.
    /// </summary>
    /// <value>The attachment.</value>
    public ConversationAttachmentBag Attachment
    {
        get => ( ConversationAttachmentBag ) GetValue( AttachmentProperty );
        set => SetValue( AttachmentProperty, value );
    }

    /// <summary>
    /// Gets or sets the document text color.
    /// </summary>
    /// <value>The document text color.</value>
    public Color DocumentTextColor
    {
        get => ( Color ) GetValue( DocumentTextColorProperty );
        set => SetValue( DocumentTextColorProperty, value );
    }

    /// <summary>
    /// Gets or sets the document border color.
    /// </summary>
    /// <value>The document border color.</value>
    public Color DocumentBorderColor
    {
        get => ( Color ) GetValue( DocumentBorderColorProperty );
        set => SetValue( DocumentBorderColorProperty, value );
    }

    /// <summary>
    /// Gets or sets the document background color.
    /// </summary>
    /// <value>The document background color.</value>
    public Color DocumentBackgroundColor
    {
        get => ( Color ) GetValue( DocumentBackgroundColorProperty );
        set => SetValue( DocumentBackgroundColorProperty, value );
    }

    /// <summary>
    /// Gets a value indicating whether the attachment is an image.
    /// </summary>
    public bool IsImage => Attachment?.FileName != null ?
        new[] { ".jpg", ".png", ".jpeg" }.Contains( Path.GetExtension( Attachment.FileName ).ToLower() ) :
        false;

    /// <summary>
    /// Gets a value indicating whether the attachment is a document.
    /// </summary>
    public bool IsDocument => Attachment != null && !IsImage;

    /// <summary>
    /// Attachment property changed.
    /// </summary>
    /// <param name="bindable">The bindable.</param>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    private static void AttachmentPropertyChanged( BindableObject bindable, object oldValue, object newValue )
    {
        // IsImage and IsDocument are computed from Attachment, so they raise no change notice of
        // their own; the visibility bindings on both child views only update because these two
        // notices are raised here. InvalidateMeasure follows because swapping which child is
        // visible changes this view's size.
        if ( bindable is AttachmentView self )
        {
            self.OnPropertyChanged( nameof( IsImage ) );
            self.OnPropertyChanged( nameof( IsDocument ) );
            self.InvalidateMeasure();
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AttachmentView"/> class.
    /// </summary>
    public AttachmentView()
    {
        // Both views are built once and both stay in the layout; only one is ever visible, chosen
        // by the IsImage and IsDocument bindings, so a new Attachment never rebuilds the tree.
        _imageView = GetImageView();
        _documentView = GetDocumentView();

        Content = new StackLayout()
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Children =
            {
                _imageView,
                _documentView
            }
        };
    }

    /// <summary>
    /// Gets the document view.
    /// </summary>
    /// <returns>A view that is displayed instead of an image.</returns>
    private View GetDocumentView()
    {
        /* Create the document view. */
        /* This view will display an icon and the file name. */

        var icon = new IxroVo.Cms.Icon()
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
        }
            .Bind( IxroVo.Cms.Icon.IconClassProperty,
                "Attachment.FileName",
                source: this,
                converter: _fileIconConverter )
            .Bind( Label.TextColorProperty,
                nameof( DocumentTextColor ),
                source: this );

        // The name is held to one line and cut at the end, so a long file name keeps the row at
        // its fixed 32-unit height. The right margin keeps the text off the border.
        var fileName = new Label()
        {
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            Margin = new Thickness( 0, 0, 8, 0 ),
        }
            .Bind( Label.TextProperty,
                "Attachment.FileName",
                source: this )
            .Bind( Label.TextColorProperty,
                nameof( DocumentTextColor ),
                source: this );

        var grid = new Grid();
        grid.RowDefinitions.Add( new RowDefinition { Height = 32 } );
        // A fixed 28-unit column holds the icon; the star column gives the rest of the width to
        // the file name.
        grid.ColumnDefinitions.Add( new ColumnDefinition { Width = 28 } );
        grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );

        // The menu is attached to the inner grid, not the border, so the long-press covers the
        // icon and name area.
        ContextMenuEffect.SetItems( grid, new List<ContextMenuItem>
        {
            new ContextMenuItem
            {
                Title = "Open",
                Command = new AsyncCommand( OpenAttachmentAsync )
            },
            new ContextMenuItem
            {
                Title = "Share",
                Command = new AsyncCommand( ShareAttachmentAsync )
            }
        } );

        grid.Add( icon, 0, 0 );
        grid.Add( fileName, 1, 0 );

        var documentView = new StyledBorderView
        {
            CornerRadius = 6,
            Padding = new Thickness( 0 ),
            Content = grid
        }
            .Bind( VisualElement.IsVisibleProperty,
                nameof( IsDocument ),
                source: this )
            .Bind( VisualElement.BackgroundColorProperty,
                nameof( DocumentBackgroundColor ),
                source: this )
            .Bind( StyledBorderView.BorderColorProperty,
                nameof( DocumentBorderColor ),
                source: this );

        return documentView;
    }

    /// <summary>
    /// Gets the image view.
    /// </summary>
    /// <returns>A view that is displayed instead of a document.</returns>
    private View GetImageView()
    {
        var image = new IxroVo.Cms.Image
        {
            LoadingPlaceholder = "resource://IxroVo.Resources.placeholder-image-16x9.svg",
            ErrorPlaceholder = "resource://IxroVo.Resources.placeholder-image-16x9.svg",
            HeightRequest = 160,
            HorizontalOptions = LayoutOptions.Center,
        };

        image.Transformations.Add( new RoundedTransformation
        {
            CornerRadius = new CornerRadius( 12 )
        } );

        image.Bind( IxroVo.Cms.Image.SourceProperty,
            "Attachment.ThumbnailUrl",
            source: this );

        // The thumbnail is kept within 320 by 160. It matches the 160 height requested on the
        // image.
        var resizableImage = new SizeConstrainedView
        {
            ConstrainedWidth = 320,
            ConstrainedHeight = 160,
            Content = image
        }
            .Bind( VisualElement.IsVisibleProperty,
                nameof( IsImage ),
                source: this );

        // The menu goes on the image itself rather than the constraining wrapper, so only a press
        // on the picture opens it.
        ContextMenuEffect.SetItems( image, new List<ContextMenuItem>
        {
            new ContextMenuItem
            {
                Title = "Open",
                Command = new AsyncCommand( OpenAttachmentAsync )
            },
            new ContextMenuItem
            {
                Title = "Share",
                Command = new AsyncCommand( ShareAttachmentAsync )
            }
        } );

        return resizableImage;
    }

    /// <summary>
    /// Downloads and opens this attachment.
    /// </summary>
    private async Task OpenAttachmentAsync()
    {
        // Attachment is read when the command runs, so the menu acts on whatever attachment is
        // bound at that moment. Both commands use Url for the download, while the thumbnail uses
        // ThumbnailUrl.
        await DownloadHelper.DownloadAndLaunchAsync( Attachment.FileName, Attachment.Url );
    }

    /// <summary>
    /// Shares this attachment using the operating systems "Share" dialog.
    /// </summary>
    private async Task ShareAttachmentAsync()
    {
        await DownloadHelper.DownloadAndShareAsync( Attachment.FileName, Attachment.Url );
    }
}

using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Networking;

using CommunityToolkit.Maui.Markup;

using Rock.Common.Mobile.Enums;
using IxroVo.Blocks;
using IxroVo.Models;
using IxroVo.Security;
using IxroVo.UI;
using IxroVo.Utilities;
using DeviceType = Rock.Common.Mobile.Enums.DeviceType;
using MForms = Microsoft.Maui.Controls;

namespace IxroVo.Cms;

/// <summary>
/// Lays out the blocks configured for one page zone in a single column, one Auto row per block plus
/// optional rows for pre and post XAML.
/// </summary>
public class Zone : Grid
{
    #region Static Fields

    /// <summary>
    /// Identifies the <see cref="Spacing"/> property.
    /// </summary>
    public static readonly BindableProperty SpacingProperty = BindableProperty.Create( nameof( Spacing ),
        typeof( int ),
        typeof( Zone ),
        0,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ( bindable, oldValue, newValue ) =>
        {
            // The zone's Spacing is mirrored into RowSpacing so the gap between blocks follows the
            // bound value.
            if ( bindable is not Zone zone )
            {
                return;
            }

            var spacing = ( int ) newValue;

            if ( zone.RowSpacing != spacing )
            {
                zone.RowSpacing = spacing;
            }
        } );

    /// <summary>
    /// Identifies the <see cref="Expands"/> attached property.
    /// </summary>
    public static readonly BindableProperty ExpandsProperty = BindableProperty.CreateAttached( "Expands",
        typeof( bool ),
        typeof( Zone ),
        false );

    /// <summary>
    /// Gets the value of the <see cref="ExpandsProperty"/> attached property.
    /// </summary>
    /// <param name="view">The view whose property you need to check.</param>
    /// <seealso cref="SetExpands(BindableObject, bool)"/>
    /// <returns>The value of the <see cref="ExpandsProperty"/> attached property.</returns>
    public static bool GetExpands( BindableObject view )
    {
        // Blocks report their own Expands value, and other elements use the attached property.
        if ( view is Blocks.IBlockBase block )
        {
            return block.Expands;
        }

        return ( bool ) view.GetValue( ExpandsProperty );
    }

    /// <summary>
    /// Sets the <see cref="ExpandsProperty"/> attached property to a value of true
    /// to indicate the configuration that this block or element typically expands.
    /// For example, if you were to create a block that displays a list of items
    /// within a <see cref="CollectionView"/>, you would want to use the <see cref="ExpandsProperty"/>
    /// attached property on the <see cref="CollectionView"/> to indicate that
    /// when this block is displayed in a <see cref="Zone"/> that the element
    /// should expand and use up as much space as possible on the screen.
    /// </summary>
    /// <param name="view">The view whose property you want to set.</param>
    /// <param name="value">The value of the property; true for expanding.</param>
    public static void SetExpands( BindableObject view, bool value )
    {
        view.SetValue( ExpandsProperty, value );
    }

    #endregion

    #region Fields

    /// <summary>
    /// The signal to indicate that the zone has been initialized and is ready
    /// to process new children being added.
    /// </summary>
    private TaskCompletionSource<bool> _zoneInitializedTaskCompletionSource = new TaskCompletionSource<bool>();

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the name of the zone.
    /// </summary>
    /// <value>The name of the zone.</value>
    public string ZoneName { get; set; } = string.Empty;

    /// <summary>
    /// Gets the <see cref="RockPageView"/> that owns this <see cref="Zone"/>.
    /// </summary>
    /// <value>The <see cref="RockPageView"/> that owns this <see cref="Zone"/>.</value>
    public RockPageView RockPageView { get; private set; }

    /// <summary>
    /// Gets or sets the spacing.
    /// </summary>
    public int Spacing
    {
        get => ( int ) GetValue( SpacingProperty );
        set => SetValue( SpacingProperty, value );
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Zone"/> class.
    /// </summary>
    public Zone()
    {
        DescendantAdded += Zone_DescendantAdded;
    }

    #endregion

    #region Methods
       
    /// <summary>
    /// Initializes the specified zone.
    /// </summary>
    public void InitializeZone( RockPageView rockPageView )
    {
        // A fresh completion source lets a second initialization make expand handling wait again.
        _zoneInitializedTaskCompletionSource = new TaskCompletionSource<bool>();
        RockPageView = rockPageView;

        Profiler.Mark( $"Rock Zone {RockPageView.LocalPage.Title}:{ZoneName} Showing" );

        // Go through the local blocks to see what we have that are in this zone.
        var blocks = LocalBlockService.GetBlocksForPageZone( RockPageView.PageGuid, ZoneName );

        // Blocks with neither a block type name nor a block type guid are skipped and get no rows.
        foreach ( LocalBlock block in blocks.Where( b => b.BlockType != null || b.BlockTypeGuid != Guid.Empty ) )
        {
            var hasPreXaml = block.PreXaml.IsNotNullOrWhiteSpace();
            var hasPostXaml = block.PostXaml.IsNotNullOrWhiteSpace();

            // Row indexes are taken before rows are added. For example, with 2 existing rows and
            // both pre and post XAML, pre goes in row 2, the block in row 3 and post in row 4.
            var newRowIndex = RowDefinitions.Count;
            var preXamlRowIndex = 0;
            var postXamlRowIndex = 0;

            if ( hasPreXaml )
            {
                RowDefinitions.Add( new RowDefinition
                {
                    Height = GridLength.Auto
                } );

                preXamlRowIndex = newRowIndex;
                newRowIndex++;
            }

            RowDefinitions.Add( new RowDefinition
            {
                Height = GridLength.Auto
            } );

            if ( hasPostXaml )
            {
                RowDefinitions.Add( new RowDefinition
                {
                    Height = GridLength.Auto
                } );

                // newRowIndex has already moved past the pre row, so post goes one row after the
                // block.
                postXamlRowIndex = newRowIndex + 1;
            }

            // The rows are added even when the block is hidden, so hidden blocks leave empty Auto
            // rows that take no height.
            if ( Security.Authorization.IsAuthorized( block.AuthorizationRules ) )
            {
                // Verify the block is allowed on this type of device.
                if ( ( AppState.Current.DeviceData.DeviceType != DeviceType.Phone || block.ShowOnPhone )
                     && ( AppState.Current.DeviceData.DeviceType != DeviceType.Tablet || block.ShowOnTablet ) )
                {
                    // Check if the block requires the network.
                    if ( Connectivity.NetworkAccess != NetworkAccess.Internet && block.RequiresNetwork == true )
                    {
                        // The app does not have an internet connection, but the block
                        // requires the network so show the no network content.
                        if ( block.NoNetworkContent.IsNotNullOrWhiteSpace() )
                        {
                            try
                            {
                                var contentView = new ContentView();
                                var xaml = block.NoNetworkContent;

                                // Plain text, meaning anything that does not start with "<", is
                                // wrapped in a warning notification box and escaped as XML.
                                if ( !xaml.Trim().StartsWith( "<" ) )
                                {
                                    xaml = $"<Rock:NotificationBox NotificationType=\"Warning\" Text=\"{xaml.EscapeXml( true )}\" />";
                                }

                                xaml = xaml.WrapOuterXamlContent( "ContentView" );
                                contentView.LoadFromXaml( xaml );

                                this.Add( contentView, column: 0, row: newRowIndex );
                            }
                            catch ( Exception ex )
                            {
                                this.Add( ex.GetNotificationBox( "An error occurred trying to display this content." ), column: 0, row: newRowIndex );
                            }
                        }
                    }

                    // Check if the version/etc required by the block matches our version.
                    else if ( Version.TryParse( block.RequiredVersion, out var v ) && this.GetType().Assembly.GetName().Version < v )
                    {
                        this.Add( new NotificationBox
                        {
                            NotificationType = NotificationType.Error,
                            HeaderText = "Update Required",
                            Text = "It appears that you need an update to view this content. Please check the store to see if an update is available."
                        }, column: 0, row: newRowIndex );
                    }

                    // Check if the required ABI version matches the one we have.
                    else if ( !Version.TryParse( block.RequiredVersion, out _ ) && block.RequiredAbiVersion > AppConfig.AbiVersion )
                    {
                        this.Add( new NotificationBox
                        {
                            NotificationType = NotificationType.Error,
                            HeaderText = "Update Required",
                            Text = "It appears that you need an update to view this content. Please check the store to see if an update is available."
                        }, column: 0, row: newRowIndex );
                    }
                    else
                    {
                        var blockType = GetBlockType( block );

                        // Make sure the type is not null. If it is, then whoever updated this app
                        // didn't actually include this new block on all platforms.
                        if ( blockType == null )
                        {
                            // Notify the developer.
                            this.Add( new NotificationBox
                            {
                                NotificationType = NotificationType.Error,
                                Text = AppState.Current.ShowExceptions ? "Unknown block type" : "Configuration error"
                            }, column: 0, row: newRowIndex );
                        }
                        else
                        {
                            // Types that do not implement IBlockBase are created but never added,
                            // so they show nothing.
                            var view = ( View ) Activator.CreateInstance( blockType );

                            if ( view is IBlockBase liveBlock )
                            {
                                liveBlock.Block = block;

                                // Adds two classes built from the type name, for example
                                // LoginBlock gives "block-loginblock block-login-block".
                                view.AddCssClass( $"block-{blockType.Name.ToLower()} block-{blockType.Name.SplitCase().Replace( ' ', '-' ).ToLower()}", true );

                                if ( block.CssClasses.IsNotNullOrWhiteSpace() )
                                {
                                    view.AddCssClass( block.CssClasses, true );
                                }

                                Profiler.Mark( $"Rock Zone {RockPageView.LocalPage.Title}:{ZoneName} Loading Block {view.GetType().FullName}" );

                                // Pre and post content is added only when the block itself loads,
                                // and a failure in either shows an error box in its own row.
                                if ( hasPreXaml )
                                {
                                    try
                                    {
                                        var contentView = new ContentView();
                                        contentView.LoadFromXaml( block.PreXaml.WrapOuterXamlContent( "ContentView" ) );

                                        this.Add( contentView, column: 0, row: preXamlRowIndex );
                                    }
                                    catch ( Exception ex )
                                    {
                                        this.Add( ex.GetNotificationBox( "An error occurred trying to display this content." ), column: 0, row: preXamlRowIndex );
                                    }
                                }

                                this.Add( view, column: 0, row: newRowIndex );

                                if ( hasPostXaml )
                                {
                                    try
                                    {
                                        var contentView = new ContentView();
                                        contentView.LoadFromXaml( block.PostXaml.WrapOuterXamlContent( "ContentView" ) );

                                        this.Add( contentView, column: 0, row: postXamlRowIndex );
                                    }
                                    catch ( Exception ex )
                                    {
                                        this.Add( ex.GetNotificationBox( "An error occurred trying to display this content." ), column: 0, row: postXamlRowIndex );
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        Profiler.Mark( $"Rock Zone {RockPageView.LocalPage.Title}:{ZoneName} Loaded" );

        // Releases any DescendantAdded handlers waiting to expand rows. Calling this twice on the
        // same source would throw.
        _zoneInitializedTaskCompletionSource.SetResult( true );
    }

    /// <summary>
    /// Handles the DescendantAdded event of the Zone control. This will be used
    /// to determine if any child elements indicate they want to expand vertically.
    /// If so we turn the row's height from Auto to Star which will expand the
    /// element to fit all remaining space.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="ElementEventArgs"/> instance containing the event data.</param>
    private void Zone_DescendantAdded( object sender, ElementEventArgs e )
    {
        // Work is deferred until the zone is initialized, because row definitions do not exist
        // before then.
        Dispatcher.Dispatch( async () =>
        {
            // Wait until this zone has completed InitializeZone.
            await _zoneInitializedTaskCompletionSource.Task;

            // If this child expands, then go find their parent child of this
            // control and mark the row definition as expanding.
            if ( e.Element is CollectionView
                || e.Element is ListView
                || e.Element is CarouselView 
                || e.Element is ScrollView
                || e.Element is MForms.ScrollView
                || GetExpands( e.Element ) == true )
            {
                UpdateRowDefinitionToExpand( e.Element );
            }
        } );
    }

    /// <summary>
    /// Updates the row definition that is assigned to control so it is expands
    /// vertically to fill any available space.
    /// </summary>
    /// <param name="element">The element that desires vertical expansion.</param>
    private void UpdateRowDefinitionToExpand( Microsoft.Maui.Controls.Element element )
    {
        // Walks up to the direct child of this zone; the element's row is read from that child.
        var parent = element.Parent;
        var rootParent = element;

        // This assumes the element is a descendant of this zone; otherwise the walk reaches a null
        // parent.
        while ( parent != this )
        {
            if ( parent.Parent == this )
            {
                rootParent = parent;
            }

            parent = parent.Parent;
        }

        var row = Grid.GetRow( rootParent );
        var rowDefinition = RowDefinitions[row];

        // Only Auto rows are switched to Star, so an explicit height is kept.
        if ( rowDefinition.Height == GridLength.Auto )
        {
            rowDefinition.Height = GridLength.Star;
        }
    }

    /// <summary>
    /// Gets the type of the block.
    /// </summary>
    /// <param name="block">The block.</param>
    private Type GetBlockType( LocalBlock block )
    {
        // A block type guid takes priority and is matched against the BlockTypeGuid attribute on
        // IBlockBase types in the blocks assembly. Otherwise the stored type name is resolved.
        if ( block.BlockTypeGuid != Guid.Empty )
        {
            return typeof( Blocks.Content ).Assembly.DefinedTypes
                .Where( t => typeof( Blocks.IBlockBase ).IsAssignableFrom( t ) && t.GetCustomAttribute<BlockTypeGuidAttribute>()?.Guid == block.BlockTypeGuid )
                .FirstOrDefault();
        }
        else
        {
            return Type.GetType( block.BlockType );
        }
    }

    #endregion
}

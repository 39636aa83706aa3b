/*
 * Fetches content once on load through the "GetContent" block action, then shows either a warning
 * box or a vertical layout of a header and a body, each built from a XAML string in the result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Cms;
using IxroVo.RestServices;

using Attribute = System.Attribute;
using ConnectionTypeListConfiguration = Rock.Common.Mobile.Blocks.Connection.ConnectionTypeList.Configuration;
using GetContentViewModel = Rock.Common.Mobile.Blocks.Connection.ConnectionTypeList.GetContentViewModel;

namespace IxroVo.Blocks.Connection;

[BlockTypeGuid( "31E1FCCF-C4B1-4D84-992C-DEACAF3697CF" )]
public class ConnectionTypeList : BlockBase<ConnectionTypeListConfiguration, IxroVo.ViewModels.BlockViewModel<ConnectionTypeListConfiguration>>
{
    protected override async Task OnLoadAsync()
    {
        var actionInput = new Dictionary<string, object>( );
        // The action is sent an empty set of inputs.
        var actionResult = await this.InvokeBlockActionAsync<GetContentViewModel>( "GetContent", actionInput );

        // A call can succeed and still return no data, so both checks keep a null view model out
        // of ConfigureContent.
        if ( !actionResult.IsSuccess || actionResult.Data == null )
        {
            Content = new NotificationBox
            {
                NotificationType = NotificationType.Warning,
                Text = actionResult.ErrorMessage ?? "Could not display a list of connection types."
            };

            return;
        }

        ConfigureContent( actionResult.Data );
    }

    private void ConfigureContent( GetContentViewModel viewModel )
    {
        var stackLayout = new StackLayout( )
            .AddCssClass( "connection-type-list-layout spacing-8" );

        // The header is added before the body so it appears above it; either part is skipped when
        // GetXamlView returns null.
        var headerView = GetXamlView( viewModel.HeaderContent );

        if ( headerView != null )
        {
            stackLayout.Add( headerView );
        }

        var contentView = GetXamlView( viewModel.Content );

        if ( contentView != null )
        {
            stackLayout.Add( contentView );
        }

        Content = stackLayout;
    }

    private View GetXamlView( string content )
    {
        // Null, empty or whitespace-only content gives no view at all.
        if ( content.IsNullOrWhiteSpace( ) )
        {
            return null;
        }

        try
        {
            var contentXaml = content.WrapOuterXamlContent( "ContentView" );
            var view = new ContentView( );

            view.LoadFromXaml( contentXaml );

            return view;
        }
        catch ( Exception ex )
        {
            // A parse failure becomes a notification box in place of that section, so the other
            // section is still added.
            return ex.GetNotificationBox( "An error occurred trying to display this content." );
        }
    }
}

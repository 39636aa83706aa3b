/*
 * Plays media in a full-screen player on a black modal page and completes only after the player
 * leaves full-screen mode. ExecuteCommandAsync builds the player through the virtual
 * GetMediaPlayer, which subclasses extend. It then pushes the page, switches to full screen and
 * waits on a TaskCompletionSource that a property-changed handler completes. Reaching the end of
 * playback turns full screen off, which runs that same handler, so natural completion and the user
 * leaving full screen both end the command the same way.
 */
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.Commands
{
    public class PlayVideoCommand : AsyncCommand
    {
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            var playState = new TaskCompletionSource<bool>();

            var player = GetMediaPlayer( parameter );

            var page = new ContentPage
            {
                BackgroundColor = Colors.Black,
                Content = new ContentView
                {
                    Content = player,
                },
            };

            player.PlaybackCompletedCommand = new Command( () =>
            {
                player.IsFullScreen = false;
            } );
            player.PropertyChanged += ( sender, args ) =>
            {
                if ( args.PropertyName == nameof( player.IsFullScreen ) )
                {
                    if ( player.IsFullScreen == false )
                    {
                        if ( player.CurrentState == MediaElementState.Playing )
                        {
                            player.Pause();
                        }
                        // TrySetResult is used because IsFullScreen may turn false more than once,
                        // and a second SetResult would throw.
                        playState.TrySetResult( true );
                    }
                }
            };

            // Note the content page pushed as a modal below has no Title. To ensure device can popup fullscreen video we must set IsFullScreen after the page has been pushed.
            await FullScreenPageHelper.PushFullscreenPageAsync( page, true );
            player.IsFullScreen = true;
            await playState.Task;
            await FullScreenPageHelper.PopFullscreenPageAsync( page, true );
            // Replacing the content removes the player from the popped page's visual tree.
            page.Content = new ContentView();
        }

        /// <summary>
        /// Get the media player control for a command parameter.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual MediaPlayer GetMediaPlayer( object parameter )
        {
            var player = new MediaPlayer
            {
                AutoPlay = true,
                ShowThumbnail = false
            };

            // A string is used directly as the source. For a PlayVideoParameters, bindings are
            // used instead, so later changes to its Source, Title, Subtitle or BackgroundColor
            // reach the player. Any other parameter yields a player with no source.
            if ( parameter is string url )
            {
                player.Source = url;
            }
            else if ( parameter is PlayVideoParameters playVideoParameters )
            {
                player.SetBinding(
                    MediaPlayer.BackgroundColorProperty,
                    new Binding(
                        nameof( PlayVideoParameters.BackgroundColor ),
                        source: playVideoParameters ) );

                player.SetBinding(
                    MediaPlayer.SourceProperty,
                    new Binding( nameof( PlayVideoParameters.Source ), source: playVideoParameters ) );

                player.SetBinding(
                    MediaPlayer.TitleProperty,
                    new Binding( nameof( PlayVideoParameters.Title ), source: playVideoParameters ) );

                player.SetBinding(
                    MediaPlayer.SubtitleProperty,
                    new Binding( nameof( PlayVideoParameters.Subtitle ), source: playVideoParameters ) );
            }

            return player;
        }
    }
}

/*
 * Plays audio through the same full-screen player as PlayVideoCommand, changing only how the
 * player's thumbnail is chosen.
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
    public class PlayAudioCommand : PlayVideoCommand
    {
        protected override MediaPlayer GetMediaPlayer( object parameter )
        {
            var player = base.GetMediaPlayer( parameter );

            if ( parameter is PlayAudioParameters playAudioParameters )
            {
                // The thumbnail follows the parameters' ThumbnailSource through a binding, and the
                // bundled audio image is shown whenever that value is null.
                player.SetBinding(
                    MediaPlayer.ThumbnailSourceProperty,
                    new Binding(
                        nameof( MediaPlayer.ThumbnailSource ),
                        source: playAudioParameters )
                    {
                        TargetNullValue = "resource://IxroVo.Resources.audio-playback.png"
                    } );
            }
            else
            {
                // A plain URL, or any other parameter, always gets the bundled audio image.
                player.ThumbnailSource = "resource://IxroVo.Resources.audio-playback.png";
            }

            return player;
        }
    }
}

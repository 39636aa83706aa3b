/*
 * Binds a fixed block type identifier to the generic content base, adding no behavior of its own.
 */
using Rock.Common.Mobile.Blocks.Content;
using IxroVo.Blocks.Cms;
using IxroVo.ViewModels;

namespace IxroVo.Blocks.Groups
{
    [BlockTypeGuid( "6B3C23EA-A1C2-46FA-9F04-5B0BD004ED8B" )]
    public class GroupMemberView : ContentBase<Rock.Common.Mobile.Blocks.Content.Configuration, CallbackResponse>
    {
    }
}

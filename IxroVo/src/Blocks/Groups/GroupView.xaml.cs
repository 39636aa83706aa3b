using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Blocks;
using IxroVo.Cms;
using IxroVo.Constants;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.Utilities;
using IxroVo.ViewModels.Groups;

using Rock.Common.Mobile.Blocks.Content;

namespace IxroVo.Blocks.Groups
{
    /// <summary>
    /// Block for viewing a group.
    /// </summary>
    [BlockTypeGuid( "3F34AE03-9378-4363-A232-0318139C3BD3" )]
    public class GroupView : ContentBase<Configuration, CallbackResponse>
    {
        /// <summary>
        /// Creates a new instance of <see cref="GroupView" />.
        /// </summary>
        public GroupView()
        {
        }
    }
}

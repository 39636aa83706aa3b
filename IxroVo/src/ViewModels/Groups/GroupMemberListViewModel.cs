using Rock.Common.Mobile.Blocks.Groups.GroupMemberList;

namespace IxroVo.ViewModels.Groups
{
    /// <summary>
    /// The view model of the group member list block.
    /// </summary>
    public class GroupMemberListViewModel : BlockViewModel<Configuration>
    {
    }
}

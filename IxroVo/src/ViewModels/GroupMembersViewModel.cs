using Rock.Common.Mobile.Blocks.Crm.GroupMembers;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// Groups the members view model.
    /// </summary>
    public class GroupMembersViewModel : BlockViewModel<Configuration>
    {
    }
}

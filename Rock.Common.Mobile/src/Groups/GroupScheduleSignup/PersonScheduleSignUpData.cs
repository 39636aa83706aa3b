using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleSignup
{
    /// <summary>
    /// The times the person can sign up to serve at in a group.
    /// </summary>
    public class PersonScheduleSignUpData
    {
        /// <summary>
        /// The name of the group.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// The times.
        /// </summary>
        public List<PersonScheduleSignUpViewModel> PersonScheduleSignups { get; set; }
    }
}

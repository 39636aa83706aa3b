namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleSignup
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class PersonScheduleSignUpData
    {
    }
}

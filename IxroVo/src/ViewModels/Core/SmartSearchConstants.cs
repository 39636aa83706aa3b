namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// The search components whose results the smart search block can show.
    /// </summary>
    public static class SmartSearchConstants
    {
        /// <summary>
        /// The search components whose results are people.
        /// </summary>
        public static readonly IReadOnlyList<Guid> SupportedPersonSearchComponents = new[]
        {
            new Guid( "6F485D53-6676-4262-92E9-AD3C9781EC06" ), // name
            new Guid( "3C6E5E9A-6D35-4D0B-9E62-7C8C0A1B2F02" ), // phone
            new Guid( "3C6E5E9A-6D35-4D0B-9E62-7C8C0A1B2F03" ), // email
            new Guid( "3C6E5E9A-6D35-4D0B-9E62-7C8C0A1B2F04" )  // address
        };

        /// <summary>
        /// The search components whose results are groups.
        /// </summary>
        public static readonly IReadOnlyList<Guid> SupportedGroupSearchComponents = new[]
        {
            new Guid( "E488D93B-B676-43BA-B6A2-DF535FD56A00" )  // group name
        };
    }
}

/*
 * Content for the opportunity list, as separate header and main content strings.
 */
namespace Rock.Common.Mobile.Blocks.Connection.ConnectionOpportunityList
{
    public class GetContentViewModel
    {
        public string HeaderContent { get; set; }

        public string Content { get; set; }
    }
}

/*
 * Content for the connection type list, as separate header and main content strings.
 */
namespace Rock.Common.Mobile.Blocks.Connection.ConnectionTypeList
{
    public class GetContentViewModel
    {
        public string HeaderContent { get; set; }

        public string Content { get; set; }
    }
}

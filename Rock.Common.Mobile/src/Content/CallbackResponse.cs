/*
 * Callback reply holding content, a command name with an untyped parameter, and an error message.
 */
namespace Rock.Common.Mobile.Blocks.Content
{
    public class CallbackResponse
    {
        public string Content { get; set; }

        public string Command { get; set; }

        public object CommandParameter { get; set; }

        public string Error { get; set; }
    }
}

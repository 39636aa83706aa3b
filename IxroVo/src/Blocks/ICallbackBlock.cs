using IxroVo.Cms;

namespace IxroVo.Blocks
{
    /// <summary>
    /// A block that handles callback commands from its content.
    /// </summary>
    public interface ICallbackBlock
    {
        /// <summary>
        /// Runs a callback on the server and shows its result.
        /// </summary>
        /// <param name="name">The name of the callback.</param>
        /// <param name="parameters">The parameters of the callback.</param>
        /// <param name="callbackParameters">The settings of the command.</param>
        Task ProcessCallbackCommandAsync( string name, Dictionary<string, object> parameters, CallbackParameters callbackParameters );
    }
}

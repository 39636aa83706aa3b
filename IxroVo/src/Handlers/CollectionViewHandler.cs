/*
 * Subclasses the MAUI collection view handler and adds no behavior of its own.
 */
namespace IxroVo.Handlers
{
    class CollectionViewHandler : Microsoft.Maui.Controls.Handlers.Items.CollectionViewHandler
    {
        public CollectionViewHandler() : base()
        {
        }
    }
}

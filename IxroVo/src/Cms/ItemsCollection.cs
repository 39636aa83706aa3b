/*
 * Subclasses IxroVo.UI.Views.ItemsCollection under the IxroVo.Cms namespace with no added members.
 */
using IxroVo.UI.Views;

namespace IxroVo.Cms
{
    public class ItemsCollection : IxroVo.UI.Views.ItemsCollection
    {
    }
}

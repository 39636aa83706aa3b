using Sharpnado.CollectionView;

using IxroVo.Utilities;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A standardized implementation of the Sharpnado CollectionView.
    /// </summary>
    public class ItemsCollection : Sharpnado.CollectionView.CollectionView
    {

    }
}

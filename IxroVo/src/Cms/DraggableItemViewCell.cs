/*
 * Re-exposes Sharpnado.CollectionView's draggable cell type in the IxroVo.Cms namespace without
 * adding members.
 */
using Sharpnado.CollectionView;

using System.ComponentModel.Design;

namespace IxroVo.Cms
{
    public class DraggableItemViewCell : DraggableViewCell
    {
    }
}

/*
 * Passes a data template and its size through to Sharpnado's SizedDataTemplate unchanged.
 */
using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    public class SizedDataTemplate : Sharpnado.CollectionView.SizedDataTemplate
    {
        public SizedDataTemplate( DataTemplate dataTemplate, double size ) : base( dataTemplate, size )
        {
        }
    }
}

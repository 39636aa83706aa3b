/*
 * Clears the native editor's background each time an element is attached, removing the platform's
 * default text-field decoration.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using App = Xamarin.Forms.Application;

namespace IxroVo.Droid.Renderers
{
    public class EditorRenderer : Xamarin.Forms.Platform.Android.EditorRenderer
    {
        #region Constructor

        public EditorRenderer( Context context ) : base( context ) { }

        #endregion

        protected override void OnElementChanged( ElementChangedEventArgs<Editor> e )
        {
            base.OnElementChanged( e );
            // Control can be null at this point, so the background is cleared only once the native
            // view exists.
            if ( Control != null )
            {
                Control.Background = null; 
            }
        }
    }
}

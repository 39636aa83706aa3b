/*
 * Renders a FormattedButton by turning its FormattedText into an Android spannable, using its
 * plain Text when FormattedText is null. The spannable is built with the button's font and text
 * colour. The text is reapplied on attach, when this view's own visibility changes, and when text,
 * formatted text, font or text colour change. Enablement drives transparency: a disabled button's
 * alpha is always 0.6.
 */
using System.ComponentModel;

using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;

using pal = IxroVo.PlatformSpecific.Android;
using App = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using IxroVo.UI.Views;
using AndroidX.Core.Content;

namespace IxroVo.Droid.Renderers
{
    public class FormattedButtonRenderer : Xamarin.Forms.Platform.Android.FastRenderers.ButtonRenderer
    {
        #region Fields

        private FormattedButton FormattedButton => Element as FormattedButton;
        #endregion

        #region Constructor

        public FormattedButtonRenderer( Context context ) : base( context ) { }

        #endregion

        public override float Alpha
        {
            get => base.Alpha;

            // Any value set while the element is disabled or absent becomes 0.6. For example,
            // Opacity 1.0 on a disabled button still yields alpha 0.6.
            set => base.Alpha = Element?.IsEnabled == true ? value : 0.6F;
        }

        #region ButtonRenderer Overrides

        protected override void OnElementChanged( ElementChangedEventArgs<Button> e )
        {
            base.OnElementChanged( e );

            // When the element is not a FormattedButton, the cast yields null and the text and
            // transparency setup is skipped.
            if ( Control == null || FormattedButton == null )
            {
                return;
            }

            UpdateControlText();
            UpdateTransparency();
        }

        protected override void OnVisibilityChanged( Android.Views.View changedView, [GeneratedEnum] ViewStates visibility )
        {
            base.OnVisibilityChanged( changedView, visibility );

            // Visibility changes of ancestor views also arrive here; only a change to this view
            // itself rebuilds the text.
            if ( changedView == this )
            {
                UpdateControlText();
            }
        }

        protected override void OnElementPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if ( e.PropertyName == nameof( FormattedButton.Text )
                 || e.PropertyName == nameof( FormattedButton.FormattedText ) )
            {
                UpdateControlText();
                return;
            }

            if ( e.PropertyName == nameof( FormattedButton.Font ) )
            {
                UpdateControlText();
                return;
            }

            if ( e.PropertyName == nameof( FormattedButton.TextColor ) )
            {
                UpdateControlText();
                return;
            }

            // A change of IsEnabled reapplies Opacity through the Alpha setter, which substitutes
            // 0.6 while disabled.
            if ( e.PropertyName == "IsEnabled" )
            {
                UpdateTransparency();
            }
        }

        #endregion

        private void UpdateControlText()
        {
            // Plain Text is converted to a FormattedString only when FormattedText is null.
            var text = FormattedButton.FormattedText ?? ( FormattedString ) FormattedButton.Text;
            var spannable = text.ToAttributed( FormattedButton.Font, FormattedButton.TextColor, Control );
            SetText( spannable, TextView.BufferType.Normal );
            // After the new spans are set, the element is told the native size may have changed.
            FormattedButton.NativeSizeChanged();
        }

        private void UpdateTransparency()
        {
            Alpha = (float)Element.Opacity;
        }
    }
}

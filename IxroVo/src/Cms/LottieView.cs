using System;
using System.Windows.Input;

using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// Forwards the animation's completed event to a bindable command so XAML can react without
    /// code-behind.
    /// </summary>
    public class LottieView : SkiaSharp.Extended.UI.Controls.SKLottieView
    {
        /// <summary>
        /// The backing store for the <see cref="AnimationCompletedCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty AnimationCompletedCommandProperty =
            BindableProperty.Create( nameof( AnimationCompletedCommand ), typeof( ICommand ), typeof( LottieView ), default( ICommand ), BindingMode.OneWay );

        /// <summary>
        /// The backing store for the <see cref="AnimationCompletedCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty AnimationCompletedCommandParameterProperty =
            BindableProperty.Create( nameof( AnimationCompletedCommandParameter ), typeof( object ), typeof( LottieView ), default( object ), BindingMode.OneWay );

        /// <summary>
        /// The command to execute when the animation has completed.
        /// </summary>
        public ICommand AnimationCompletedCommand
        {
            get => ( ICommand ) GetValue( AnimationCompletedCommandProperty );
            set => SetValue( AnimationCompletedCommandProperty, value );
        }

        /// <summary>
        /// The command parameter to use when firing off the command.
        /// </summary>
        public object AnimationCompletedCommandParameter
        {
            get => GetValue( AnimationCompletedCommandParameterProperty );
            set => SetValue( AnimationCompletedCommandParameterProperty, value );
        }

        /// <inheritdoc/>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // The handler is attached only while a platform handler exists, and detached when it
            // goes, so a recycled view does not hold on to it.
            if ( Handler != null )
            {
                AnimationCompleted += LottieView_AnimationCompleted;
            }
            else
            {
                AnimationCompleted -= LottieView_AnimationCompleted;
            }
        }

        /// <summary>
        /// Called when the animation has completed running.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LottieView_AnimationCompleted( object sender, EventArgs e )
        {
            // When no command is bound, completion is simply ignored.
            AnimationCompletedCommand?.Execute( AnimationCompletedCommandParameter );
        }
    }
}

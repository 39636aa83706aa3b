using System;

using Microsoft.Maui.Controls;

namespace IxroVo.UI.Effects
{
    /// <summary>
    /// A routing effect that will listen for when the window shows or hides the
    /// on-screen keyboard.
    /// </summary>
    public class OnKeyboardListenerEffect : RoutingEffect
    {
        /// <summary>
        /// This event will be raised when the keyboard is about to be shown.
        /// </summary>
        public event EventHandler<KeyboardEventArgs> KeyboardWillShow;

        /// <summary>
        /// This event will be raised when the keyboard is about to change heights.
        /// </summary>
        public event EventHandler<KeyboardEventArgs> KeyboardWillChange;

        /// <summary>
        /// This event will be raised when the keyboard is about to be hidden.
        /// </summary>
        public event EventHandler<KeyboardEventArgs> KeyboardWillHide;

        /// <summary>
        /// Initializes listening for keyboard show and hide changes.
        /// </summary>
        public OnKeyboardListenerEffect()
        {
        }

        /// <summary>
        /// Raise methods are internal so that only platform code in this assembly fires the events.
        /// </summary>
        internal void RaiseKeyboardWillShow( KeyboardEventArgs e )
        {
            KeyboardWillShow?.Invoke( this, e );
        }

        internal void RaiseKeyboardWillChange( KeyboardEventArgs e )
        {
            KeyboardWillChange?.Invoke( this, e );
        }

        internal void RaiseKeyboardWillHide( KeyboardEventArgs e )
        {
            KeyboardWillHide?.Invoke( this, e );
        }

        /// <summary>
        /// Heights and duration come from the platform event and are stored unchanged.
        /// </summary>
        public class KeyboardEventArgs : EventArgs
        {
            /// <summary>
            /// The starting height of the keyboard.
            /// </summary>
            public double StartHeight { get; }

            /// <summary>
            /// The ending height of the keyboard.
            /// </summary>
            public double EndHeight { get; }

            /// <summary>
            /// The duration the animation should take.
            /// </summary>
            public double AnimationDuration { get; }

            /// <summary>
            /// Used internally to determine if this should temporarily make the
            /// effect not animate the change so the Show can animate from the
            /// hidden position instead of the revealed position.
            /// </summary>
            public bool TriggeredFromShow { get; }

            /// <summary>
            /// TriggeredFromShow stays false with this overload.
            /// </summary>
            public KeyboardEventArgs( double startHeight, double endHeight, double animationDuration )
            {
                StartHeight = startHeight;
                EndHeight = endHeight;
                AnimationDuration = animationDuration;
            }

            public KeyboardEventArgs( double startHeight, double endHeight, double animationDuration, bool triggeredFromShow ) : this( startHeight, endHeight, animationDuration )
            {
                TriggeredFromShow = triggeredFromShow;
            }
        }
    }
}

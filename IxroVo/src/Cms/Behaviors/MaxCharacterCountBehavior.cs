/*
 * Tracks the length of an attached input view's text against a configurable maximum, and publishes
 * the current count, the remaining characters and an over-limit flag as bindable properties that
 * are recalculated on each text change. Attaching subscribes to TextChanged and detaching
 * unsubscribes. Text is never truncated; the limit is only reported.
 */
using Microsoft.Maui.Controls;

namespace IxroVo.Cms.Behaviors
{
    public class MaxCharacterCountBehavior : Behavior<InputView>
    {
        /// <summary>
        /// With the default of -1, every text change gives a negative remainder, so the limit reads
        /// as exceeded even for empty text.
        /// </summary>
        public static readonly BindableProperty MaxCharacterCountProperty = BindableProperty.Create( nameof( MaxCharacterCount ), typeof( int ), typeof( MaxCharacterCountBehavior ), -1, BindingMode.TwoWay );

        public static readonly BindableProperty CurrentCharacterCountProperty = BindableProperty.Create( nameof( CurrentCharacterCount ), typeof( int ), typeof( MaxCharacterCountBehavior ), 0, BindingMode.TwoWay );

        public static readonly BindableProperty RemainingCharactersProperty = BindableProperty.Create( nameof( RemainingCharacters ), typeof( int ), typeof( MaxCharacterCountBehavior ), -1, BindingMode.TwoWay );

        public static readonly BindableProperty IsLimitExceededProperty = BindableProperty.Create( nameof( IsLimitExceeded ), typeof( bool ), typeof( MaxCharacterCountBehavior ), false, BindingMode.TwoWay );

        public int CurrentCharacterCount
        {
            get
            {
                return ( int ) GetValue( CurrentCharacterCountProperty );
            }
            private set
            {
                SetValue( CurrentCharacterCountProperty, value );
            }
        }

        public int MaxCharacterCount
        {
            get
            {
                return ( int ) GetValue( MaxCharacterCountProperty );
            }
            set
            {
                SetValue( MaxCharacterCountProperty, value );
            }
        }

        public int RemainingCharacters
        {
            get
            {
                return ( int ) GetValue( RemainingCharactersProperty );
            }
            private set
            {
                SetValue( RemainingCharactersProperty, value );
            }
        }

        public bool IsLimitExceeded
        {
            get
            {
                return ( bool ) GetValue( IsLimitExceededProperty );
            }
            private set
            {
                SetValue( IsLimitExceededProperty, value );
            }
        }

        protected override void OnAttachedTo( InputView inputView )
        {
            inputView.TextChanged += InputView_TextChanged;
            // Seeds the remainder from the maximum alone, so the counts reflect text already in
            // the view only after the first text change.
            RemainingCharacters = MaxCharacterCount;
            base.OnAttachedTo( inputView );
        }

        protected override void OnDetachingFrom( InputView inputView )
        {
            // Unsubscribing stops the view from holding on to this behavior's handler after
            // detachment.
            inputView.TextChanged -= InputView_TextChanged;
            base.OnDetachingFrom( inputView );
        }

        private void InputView_TextChanged( object sender, TextChangedEventArgs e )
        {
            HandleTextChange( e.OldTextValue, e.NewTextValue, ( InputView ) sender );
        }

        void HandleTextChange( string oldValue, string newValue, InputView bindable )
        {
            // Null text counts as zero characters.
            var length = newValue?.Length ?? 0;

            // With a maximum of 10, 12 characters give -2 remaining and set IsLimitExceeded to
            // true, while exactly 10 characters give 0 and leave it false.
            RemainingCharacters = MaxCharacterCount - length;
            IsLimitExceeded = RemainingCharacters < 0;
            CurrentCharacterCount = length;
        }
    }
}

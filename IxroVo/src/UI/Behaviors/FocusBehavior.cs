/*
 * Shows the soft keyboard for an enabled InputView once its native view is attached to a window.
 * Attaching the behavior adds an OnAttachedListenerEffect whose callback calls ShowKeyboard.
 * ShowKeyboard retries on the main thread up to three attempts in total. On success it removes the
 * behavior from the view, which in turn removes the effect.
 */
using System.Linq;

using CommunityToolkit.Maui.Core.Platform;

using IxroVo.UI.Effects;

namespace IxroVo.UI.Behaviors
{
	public class FocusBehavior : Behavior<InputView>
	{
		/// <summary>
		/// Counts ShowKeyboardAsync calls across retries. It resets only on success, so after three
		/// failures later attach callbacks do nothing.
		/// </summary>
		private int _attemptCount;
		private int _maxAttempts = 3;
		private OnAttachedListenerEffect _effect;

		protected override void OnAttachedTo( BindableObject bindable )
		{
			base.OnAttachedTo( bindable );

			if ( bindable is not InputView inputView )
			{
				throw new ArgumentException( "FocusBehavior can only be attached to an Entry." );
			}

			// A disabled view gets no effect, so the behavior stays attached and never shows the
			// keyboard.
			if ( !inputView.IsEnabled )
			{
				return;
			}

			// Check if we haven't attached the effect yet.
			if ( !inputView.Effects.Any( e => e is OnAttachedListenerEffect ) )
			{
				// _effect is set only when the view had no such effect yet; otherwise it stays
				// null and OnDetachingFrom removes nothing.
				_effect = new OnAttachedListenerEffect
				{
					OnAttachedToWindow = () => ShowKeyboard( inputView )
				};
				inputView.Effects.Add( _effect );
			}
		}

		protected override void OnDetachingFrom( BindableObject bindable )
		{
			if ( bindable is InputView inputView && _effect != null )
			{
				inputView.Effects.Remove( _effect );
				_effect = null;
			}

			base.OnDetachingFrom( bindable );
		}

		private void ShowKeyboard( InputView inputView )
		{
			MainThread.InvokeOnMainThreadAsync( async () =>
			{
				await Task.Delay( 1 ); // Enough delay for controls to finish their OnAttachedToWindow.

				// With _maxAttempts at 3, this allows three calls: attempt 1 fails, attempt 2
				// fails, attempt 3 fails, and the next recursion returns here.
				if ( _attemptCount >= _maxAttempts )
				{
					return;
				}

				_attemptCount++;

				var shown = await inputView.ShowKeyboardAsync();

				if ( !shown )
				{
					// The retry below is not awaited; it queues a fresh main-thread call after
					// this short wait.
					await Task.Delay( 10 ); // Wait a bit before trying again.

					// Keep trying dawg!
					ShowKeyboard( inputView );
				}
				else
				{
					_attemptCount = 0;
					// Removing the behavior triggers OnDetachingFrom, which takes the effect off
					// the view.
					inputView.Behaviors.Remove( this );
				}
			} );
		}
	}
}

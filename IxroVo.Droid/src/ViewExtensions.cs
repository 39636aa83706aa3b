/*
 * Makes a view's UI-thread queue awaitable. PostAsync wraps View.Post in a task that completes
 * after the action runs. Posting an empty action therefore waits for work already queued, as
 * FullscreenPages does.
 */
using System;
using System.Threading.Tasks;
using Android.Views;

namespace IxroVo.Droid
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Executes an action on the main (UI) thread.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="action">The action.</param>
        public static Task PostAsync( this View view, System.Action action )
        {
            if ( view == null )
            {
                throw new ArgumentNullException( nameof( view ) );
            }

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            view.Post( () =>
            {
                try
                {
                    action();
                    tcs.TrySetResult( true );
                }
                catch ( Exception ex )
                {
                    // An exception from the action faults the returned task instead of escaping on
                    // the UI thread.
                    tcs.TrySetException( ex );
                }
            } );
            return tcs.Task;
        }
    }
}

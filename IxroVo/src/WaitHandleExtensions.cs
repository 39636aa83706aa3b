/*
 * Lets code await a WaitHandle without blocking a thread. The wait is handed to the thread pool,
 * and its callback completes a TaskCompletionSource. A continuation then unregisters the pool
 * wait, and also disposes the cancellation registration in the second overload.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxroVo
{
    /// <summary>
    /// Extension methods that apply to WaitHandle
    /// </summary>
    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Adds async support to the WaitHandle
        /// </summary>
        /// <param name="waitHandle"></param>
        /// <param name="millisecondsTimeout"></param>
        /// <returns></returns>
        public static Task WaitOneAsync( this WaitHandle waitHandle, int millisecondsTimeout = -1 )
        {
            if ( waitHandle == null )
            {
                throw new ArgumentNullException( nameof( waitHandle ) );
            }

            var tcs = new TaskCompletionSource<bool>();
            // The callback sets true when signaled and false on timeout, so this task never
            // faults. A timeout of -1 waits indefinitely.
            var rwh = ThreadPool.RegisterWaitForSingleObject( waitHandle,
                ( state, timedOut ) => tcs.TrySetResult( !timedOut ),
                state: null,
                millisecondsTimeout,
                executeOnlyOnce: true );

            var task = tcs.Task;
            // The pool registration is released once the task finishes, whether it was signaled or
            // timed out.
            task.ContinueWith( t => rwh.Unregister( null ) );

            return task;
        }

        /// <summary>
        /// Adds CancellationToken support to the WaitHandle
        /// </summary>
        /// <param name="waitHandle"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="timeoutMilliseconds"></param>
        /// <returns></returns>
        public static Task WaitOneAsync( this WaitHandle waitHandle, CancellationToken cancellationToken, int timeoutMilliseconds = -1 )
        {
            if ( waitHandle == null )
            {
                throw new ArgumentNullException( nameof( waitHandle ) );
            }

            var tcs = new TaskCompletionSource<bool>();
            // A token that is already canceled runs this callback at once, so the task is canceled
            // before the wait is even registered.
            var ctr = cancellationToken.Register( () => tcs.TrySetCanceled() );
            // Any value below zero becomes infinite; for example, -5 waits forever instead of
            // throwing.
            var timeout = timeoutMilliseconds > -1
                ? TimeSpan.FromMilliseconds( timeoutMilliseconds )
                : Timeout.InfiniteTimeSpan;

            var rwh = ThreadPool.RegisterWaitForSingleObject(
                waitObject: waitHandle,
                callBack: ( _, timedOut ) =>
                {
                    // Unlike the first overload, a timeout cancels the task, so awaiting it throws
                    // TaskCanceledException.
                    if ( timedOut )
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetResult( true );
                    }
                },
                state: null,
                timeout: timeout,
                executeOnlyOnce: true );

            var task = tcs.Task;
            // Passing CancellationToken.None keeps this cleanup from being skipped when the
            // caller's token is canceled.
            task.ContinueWith( _ =>
            {
                rwh.Unregister( null );
                ctr.Dispose();
            }, CancellationToken.None );

            return task;
        }
    }
}

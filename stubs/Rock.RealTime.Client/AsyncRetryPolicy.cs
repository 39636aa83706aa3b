// Stands in for the maker's Rock.RealTime.Client library (not served here): the back-off between
// connection attempts.

namespace Rock.RealTime.Client
{
    /// <summary>
    /// Waits longer before each retry: 1, 2, 4, 8 and 16 seconds, then 30 seconds each time.
    /// </summary>
    public class AsyncRetryPolicy
    {
        /// <summary>
        /// The retries waited for so far.
        /// </summary>
        private int _retries;

        /// <summary>
        /// Waits before the next retry.
        /// </summary>
        /// <returns>A task that completes when the retry may start.</returns>
        public Task WaitForRetryAsync()
        {
            var seconds = _retries < 5 ? 1 << _retries : 30;
            _retries++;

            return Task.Delay( TimeSpan.FromSeconds( seconds ) );
        }
    }
}

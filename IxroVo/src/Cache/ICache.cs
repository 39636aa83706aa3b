namespace IxroVo.Cache
{
    /// <summary>
    /// A cache of values by key.
    /// </summary>
    public interface ICache : IDisposable
    {
        /// <summary>
        /// Stores a value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">How long the value is kept, or <c>null</c> for the default.</param>
        /// <param name="value">The value.</param>
        /// <returns>The value.</returns>
        T AddOrUpdate<T>( string key, TimeSpan? duration, T value );

        /// <summary>
        /// Reads a value that has not expired.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">How long the value is kept, or <c>null</c> for the default.</param>
        /// <param name="value">The value found.</param>
        /// <returns><c>true</c> if a value was found.</returns>
        bool TryGet<T>( string key, TimeSpan? duration, out T value );

        /// <summary>
        /// Reads a value, or creates and stores it when there is none.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">How long the value is kept, or <c>null</c> for the default.</param>
        /// <param name="valueFactory">Creates the value.</param>
        /// <returns>The value.</returns>
        T GetOrAdd<T>( string key, TimeSpan? duration, Func<T> valueFactory );

        /// <summary>
        /// Reads a value, or creates and stores it when there is none.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">How long the value is kept, or <c>null</c> for the default.</param>
        /// <param name="valueFactory">Creates the value.</param>
        /// <returns>The value.</returns>
        Task<T> GetOrAddAsync<T>( string key, TimeSpan? duration, Func<Task<T>> valueFactory );

        /// <summary>
        /// Removes every value.
        /// </summary>
        void Empty();
    }
}

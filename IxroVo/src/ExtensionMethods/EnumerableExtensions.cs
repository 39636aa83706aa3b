namespace IxroVo.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The action runs in enumeration order. An exception stops the loop partway through.
        /// </summary>
        public static void ForEach<T>( this IEnumerable<T> enumeration, Action<T> action )
        {
            foreach ( T item in enumeration )
            {
                action( item );
            }
        }

        /// <summary>
        /// Groups the <paramref name="enumeration"/> by the <paramref name="func"/> and
        /// returns the resulting dictionary.
        /// </summary>
        /// <typeparam name="TSource">The source data type.</typeparam>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <param name="enumeration">The enumeration.</param>
        /// <param name="func">The function that determines the key grouping.</param>
        /// <returns>A <see cref="IDictionary{TKey, TSource}"/> that represents the grouped objects.</returns>
        public static IDictionary<TKey, List<TSource>> GroupToDictionary<TSource, TKey>( this IEnumerable<TSource> enumeration, Func<TSource, TKey> func )
        {
            // Items keep their source order inside each group. A null key throws when added to the
            // Dictionary.
            var dictionary = new Dictionary<TKey, List<TSource>>();

            foreach ( var item in enumeration )
            {
                var key = func( item );
                if ( !dictionary.ContainsKey( key ) )
                {
                    dictionary.Add( key, new List<TSource> { item } );
                }
                else
                {
                    dictionary[key].Add( item );
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Returns the index of the first occurence of an item in an <seealso cref="IEnumerable{T}"/>
        /// </summary>
        /// <typeparam name="T">The type of Enumerable</typeparam>
        /// <param name="enumerable">The enumerable to search for the <paramref name="item"/>.</param>
        /// <param name="item">The item to look for.</param>
        /// <returns>The index of the first matching occurrence or -1 if none are found.</returns>
        public static int IndexOf<T>( this IEnumerable<T> enumerable, T item )
        {
            if ( enumerable is null )
            {
                throw new ArgumentNullException( nameof( enumerable ) );
            }

            int index = 0;
            foreach ( var current in enumerable )
            {
                // object.Equals allows a null item to match a null element.
                if ( object.Equals( current, item ) )
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of the first occurence of an item in an <seealso cref="IEnumerable{T}"/>
        /// </summary>
        /// <typeparam name="T">The type of Enumerable</typeparam>
        /// <param name="enumerable">The enumerable to search for the <paramref name="item"/>.</param>
        /// <param name="predicate">The condition that must be true in order for the match to be valid.</param>
        /// <returns>The index of the first matching occurrence or -1 if none are found.</returns>
        public static int IndexOf<T>( this IEnumerable<T> enumerable, Func<T, bool> predicate )
        {
            // No null check on enumerable, so a null enumerable throws NullReferenceException.
            int index = 0;
            foreach ( var current in enumerable )
            {
                if ( predicate( current ) )
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the last item in a List.
        /// </summary>
        public static T Last<T>( this IList<T> self )
        {
            // An empty list throws ArgumentOutOfRangeException because the index is -1.
            return self[self.Count - 1];
        }
    }
}

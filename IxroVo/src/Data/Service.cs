using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using SQLite;

namespace IxroVo.Data
{
    /// <inheritdoc cref="IService"/>
    public class Service<T> : IService
        where T : Entity<T>, new()
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Service{T}"/> class.
        /// </summary>
        public Service()
        {
        }

        /// <summary>
        /// Gets the entity of type <typeparamref name="T"/> by its identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public virtual T Get( int id )
        {
            // Returns null when no row has this Id. The Where is translated into a SQL query
            // rather than filtered in memory.
            return IxroVoDatabase.Instance.Connection.Table<T>()
                .Where( t => t.Id == id )
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets the entity of type <typeparamref name="T"/> by its unique identifier.
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        /// <returns></returns>
        public virtual T Get( Guid guid )
        {
            // Returns null when no row matches the Guid.
            return IxroVoDatabase.Instance.Connection.Table<T>()
                .Where( t => t.Guid == guid )
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets all the entities of type <typeparamref name="T"/>.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<T> All()
        {
            // The table query is lazy, so rows are read from the database each time the result is
            // enumerated.
            return IxroVoDatabase.Instance.Connection.Table<T>();
        }

        /// <summary>
        /// Gets all the entities that match the criteria specified in the predicate.
        /// </summary>
        /// <param name="predicateExpression">The predicate expression.</param>
        /// <returns></returns>
        public virtual IEnumerable<T> Where( Expression<Func<T, bool>> predicateExpression )
        {
            // The expression is translated to SQL, so it may only use members and operations that
            // sqlite-net can map.
            return IxroVoDatabase.Instance.Connection.Table<T>()
                .Where( predicateExpression );
        }

        /// <summary>
        /// Saves the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public virtual void Save( T item )
        {
            var connection = IxroVoDatabase.Instance.Connection;

            // An Id of 0 is treated as a record never stored. Any other Id is treated as an
            // existing row to update.
            if ( item.Id == 0 )
            {
                connection.Insert( item );
            }
            else
            {
                connection.Update( item );
            }
        }

        /// <summary>
        /// Saves all the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        public virtual void SaveAll( IEnumerable<T> items )
        {
            var connection = IxroVoDatabase.Instance.Connection;
            // The items sequence is enumerated twice, so a lazy sequence is evaluated twice.
            var newItems = items.Where( a => a.Id == 0 ).ToList();
            var existingItems = items.Where( a => a.Id != 0 ).ToList();

            if ( newItems.Any() )
            {
                // The true argument runs all inserts in one transaction, so a failure leaves none
                // of them saved.
                connection.InsertAll( newItems, true );
            }

            if ( existingItems.Any() )
            {
                // Updates run in a separate transaction from the inserts, so a failing update does
                // not undo the inserts already made.
                connection.UpdateAll( existingItems, true );
            }
        }

        /// <summary>
        /// Deletes all entities of type <typeparamref name="T"/>.
        /// </summary>
        public virtual void DeleteAll()
        {
            IxroVoDatabase.Instance.Connection.DeleteAll<T>();
        }

        /// <summary>
        /// Deletes any entities of type <typeparamref name="T"/> that matches the criteria specified by the predicate.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        public virtual void Delete( Func<T, bool> predicate )
        {
            var connection = IxroVoDatabase.Instance.Connection;

            // The predicate is a Func rather than an expression, so every row is loaded and
            // filtered in memory. Each match is then deleted with its own statement.
            foreach ( var item in connection.Table<T>().Where( predicate ) )
            {
                connection.Delete( item );
            }
        }
    }
}

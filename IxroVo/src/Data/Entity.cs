using System;

using SQLite;

namespace IxroVo.Data
{
    /// <summary>
    /// A custom Entity for local SQLite tables to be built from.
    /// </summary>
    /// <typeparam name="T">The type of Local Entity.</typeparam>
    public abstract class Entity<T>
    {
        /// <summary>
        /// The numeric identifier of the local Entity.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// The <see cref="Guid"/> of the Entity.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The Id key of the local Entity. This comes from the
        /// <see cref="Rock.Data.IEntity.IdKey"/>.
        /// </summary>
        /// <seealso cref="Rock.Data.IEntity.Id"/>
        /// <seealso cref="Rock.Data.IEntity.Guid"/>
        /// <seealso cref="Rock.Data.IEntity.EncryptedKey"/>
        public string IdKey { get; set; }
    }
}

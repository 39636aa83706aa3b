using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVo.Commands
{
    /// <summary>
    /// Set a value on a shared dictionary so that other operations can access
    /// the value.
    /// </summary>
    public class SetDictionaryValueCommand : AsyncCommand
    {
        /// <summary>
        /// The dictionary with which to perform the action.
        /// </summary>
        private readonly IDictionary<string, object?> _values;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetDictionaryValueCommand"/> class.
        /// </summary>
        /// <param name="values">The dictionary with which to perform the action.</param>
        public SetDictionaryValueCommand( IDictionary<string, object?> values )
        {
            _values = values;
        }

        /// <inheritdoc/>
        protected override Task ExecuteCommandAsync( object? parameter )
        {
            if ( parameter is string value )
            {
                // Splitting at most into two keeps any further '=' in the value, so "a=b=c" sets
                // key "a" to "b=c".
                var parts = value.Split( new char[] { '=' }, 2 );

                // A string with no '=' means remove; "a=" instead sets "a" to an empty string.
                if ( parts.Length == 1 )
                {
                    RemoveValue( parts[0] );
                }
                else
                {
                    SetValue( parts[0], parts[1] );
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the value of the field in the dictionary.
        /// </summary>
        /// <param name="key">The name of the key.</param>
        /// <param name="value">The value to be set.</param>
        protected virtual void SetValue( string key, object? value )
        {
            _values.AddOrReplace( key, value );
        }

        /// <summary>
        /// Removes the value from the dictionary.
        /// </summary>
        /// <param name="key">The name of the key.</param>
        protected virtual void RemoveValue( string key )
        {
            // Removing a missing key is a no-op rather than an error.
            if ( _values.ContainsKey( key ) )
            {
                _values.Remove( key );
            }
        }
    }
}

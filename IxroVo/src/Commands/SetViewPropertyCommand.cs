using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.Commands
{
    /// <summary>
    /// Sets the value of a property on a view. The value can be anything the
    /// TypeConverterHelper can correctly handle.
    /// </summary>
    /// <seealso cref="Rock.Common.Mobile.Commands.AsyncCommand" />
    public class SetViewPropertyCommand : AsyncCommand
    {
        /// <inheritdoc/>
        public override bool CanExecute( object? parameter )
        {
            // Lets bound controls disable themselves when the parameter is not the expected
            // parameter object.
            return base.CanExecute( parameter ) &&
                parameter is SetViewPropertyParameters;
        }

        /// <inheritdoc/>
        protected override Task ExecuteCommandAsync( object? parameter )
        {
            if ( !( parameter is SetViewPropertyParameters parms ) )
            {
                return Task.CompletedTask;
            }

            var view = parms.View;
            var properties = parms.Properties;

            if ( view == null )
            {
                return Task.CompletedTask;
            }

            // The single Name/Value pair is applied before the Properties list, so a list entry
            // with the same name wins.
            if ( parms.Name.IsNotNullOrWhiteSpace() )
            {
                SetPropertyValue( view, parms.Name, parms.Value );
            }

            if ( properties != null )
            {
                foreach ( var property in parms.Properties )
                {
                    SetPropertyValue( view, property.Name, property.Value );
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the value of a property using the proper type conversions in
        /// case the content is from the CMS.
        /// </summary>
        /// <param name="target">The target object to receive the property.</param>
        /// <param name="propertyName">The name of the property to be set.</param>
        /// <param name="value">The value to be assigned to the property.</param>
        private void SetPropertyValue( object target, string propertyName, object? value )
        {
            // Only public instance properties are considered; names are matched case-sensitively.
            var prop = target.GetType().GetProperty( propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance );

            // Unknown property names are skipped silently so one bad name does not stop the rest.
            if ( prop == null )
            {
                return;
            }

            // Converts CMS text into the property's type before assigning, since SetValue needs a
            // matching type.
            var convertedValue = TypeConversion.ConvertTo( value, prop );

            prop.SetValue( target, convertedValue );
        }
    }
}

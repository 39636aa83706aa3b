/*
 * Gives block classes a common base over an observable string-keyed dictionary view model and lets
 * them read configuration values by key.
 */
using System.Runtime.CompilerServices;

using Newtonsoft.Json.Linq;

using IxroVo.Utilities;

namespace IxroVo.Blocks
{
    /// <summary>
    /// Defines the base class for all block instances
    /// </summary>
    public abstract class BlockBase : BlockBase<ObservableDictionary<string, object>, ViewModels.BlockViewModel<ObservableDictionary<string, object>>>
    {

        protected object GetConfigurationValue( string key )
        {
            if ( ViewModel.ConfigurationValues.ContainsKey( key ) )
            {
                return ViewModel.ConfigurationValues[key];
            }
            else
            {
                // A missing key yields null instead of throwing, so callers cannot tell it apart
                // from a key stored with a null value.
                return null;
            }
        }

    }
}

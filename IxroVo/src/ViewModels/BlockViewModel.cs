using System.Collections.Generic;
using System.Windows.Input;

using Rock.Common.Mobile;
using IxroVo.Blocks;
using IxroVo.Utilities.Dynamic;

using RestSharp;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// Defines the base class for block view models. Additional properties can also
    /// be defined that will be available in the block XAML.
    /// </summary>
    /// <typeparam name="TConfiguration">The type of the configuration.</typeparam>
    public class BlockViewModel<TConfiguration> : PageViewModel
    {
        /// <summary>
        /// The setter below raises notifications on every assignment, even when the same instance
        /// is set again. This lets bindings pick up changes made inside the object.
        /// </summary>
        private TConfiguration _configurationValues;

        private Dictionary<string, MobileAttributeValue> _attributeValues;

        /// <summary>
        /// Gets or sets the configuration values that were returned for this block.
        /// </summary>
        /// <value>The configuration values.</value>
        public TConfiguration ConfigurationValues
        {
            get => _configurationValues;

            set
            {
                OnPropertyChanging( nameof( ConfigurationValues ) );
                _configurationValues = value;
                OnPropertyChanged( nameof( ConfigurationValues ) );
            }
        }

        /// <summary>
        /// Gets or sets the attribute values that were returned for this block.
        /// </summary>
        /// <value>The attribute values.</value>
        public Dictionary<string, MobileAttributeValue> AttributeValues
        {
            get => _attributeValues;

            set
            {
                OnPropertyChanging( nameof( AttributeValues ) );
                _attributeValues = value;
                OnPropertyChanged( nameof( AttributeValues ) );
            }
        }

        /// <summary>
        /// Gets the page view model that contains this block.
        /// </summary>
        /// <value>The page view model that contains this block.</value>
        public override DictionaryModel PageValues => RockPageView?.ViewModel.PageValues;

        /// <summary>
        /// Gets or sets the command to execute whenever a callback interaction occurs.
        /// </summary>
        /// <value>The callback command.</value>
        public ICommand Callback { get; set; }

        /// <summary>
        /// Gets an initialized REST client.
        /// </summary>
        /// <returns>A new instance of <see cref="RestClient"/>.</returns>
        public override IRestClient GetRestClient()
        {
            // A block hosted in a page reuses the page view model's client setup. Without a page,
            // it falls back to the base client.
            if ( RockPageView != null )
            {
                return RockPageView.ViewModel.GetRestClient();
            }

            return base.GetRestClient();
        }

        /// <summary>
        /// Gets an initialized REST client.
        /// </summary>
        /// <returns>A new instance of <see cref="RestClient"/>.</returns>
        public override IRestClient GetRestClient( string baseUrl )
        {
            if ( RockPageView != null )
            {
                return RockPageView.ViewModel.GetRestClient( baseUrl );
            }

            return base.GetRestClient( baseUrl );
        }
    }
}

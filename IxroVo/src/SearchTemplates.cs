using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class SearchTemplates : ResourceDictionary
	{
		public SearchTemplates()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Searches for a template by the given key.
        /// </summary>
        /// <param name="templateKey">The template key.</param>
        /// <returns>IndexTemplateSelector.</returns>
        public IndexTemplateSelector GetByTemplateKey( string templateKey )
        {
            // Check to ensure a template exists with the indicated key. If it doesn't exists return null.
            if ( !this.Any( i => i.Key == templateKey ) )
            {
                // Checking first avoids the exception the indexer throws on a missing key.
                return null;
            }

            // The cast throws InvalidCastException when the key exists but holds some other
            // resource type. Only a missing key yields null.
            return ( IndexTemplateSelector ) this[templateKey];
        }
    }
}

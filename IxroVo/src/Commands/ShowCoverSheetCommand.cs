using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using IxroVo.Cms;
using IxroVo.UI;

namespace IxroVo.Commands
{
    /// <summary>
    /// Shows a cover sheet in the UIs. The parameter can either be a <see cref="string"/>
    /// with a page guid and an optional query string, a <see cref="View"/> or an instance of the
    /// <see cref="ShowCoverSheetParameters"/> class.
    /// </summary>
    public class ShowCoverSheetCommand : AsyncCommand
    {
        /// <summary>
        /// The originating page
        /// </summary>
        private readonly Page _originatingPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowCoverSheetCommand"/> class.
        /// </summary>
        /// <param name="originatingPage">The originating page.</param>
        public ShowCoverSheetCommand( Page originatingPage = null )
        {
            _originatingPage = originatingPage;
        }

        /// <inheritdoc/>
        protected override Task ExecuteCommandAsync( object? parameter )
        {
            // Page takes priority over PageGuid, which takes priority over Content; only the first
            // set one is shown.
            if ( parameter is ShowCoverSheetParameters sheetParms )
            {
                if ( sheetParms.Page != null )
                {
                    return _originatingPage.ShowCoverSheetAsync( sheetParms.Page, sheetParms );
                }
                else if ( !sheetParms.PageGuid.IsEmpty() )
                {
                    return _originatingPage.ShowCoverSheetAsync( sheetParms.PageGuid, sheetParms );
                }
                else if ( sheetParms.Content != null )
                {
                    return _originatingPage.ShowCoverSheetAsync( sheetParms.Content, sheetParms );
                }
            }
            else if ( parameter is string name )
            {
                var coverSheetParameters = new ShowCoverSheetParameters();

                // Splits "guid?query" so query values become cover-sheet parameters; text after a
                // second '?' is dropped.
                if ( name.Contains( "?" ) )
                {
                    var parts = name.Split( '?' );
                    name = parts[0];
                    var query = parts[1].QuerystringToParms();

                    coverSheetParameters.Parameters = query.Select( x => new Parameter { Name = x.Key, Value = x.Value } ).ToList();
                }

                var guid = name.AsGuidOrNull();

                // A string that is not a guid shows nothing rather than failing.
                if ( !guid.HasValue )
                {
                    return Task.CompletedTask;
                }

                return _originatingPage.ShowCoverSheetAsync( guid.Value, coverSheetParameters );
            }
            else if ( parameter is View view )
            {
                return _originatingPage.ShowCoverSheetAsync( view );
            }

            // Unsupported parameter types, or parameters with nothing to show, complete without
            // doing anything.
            return Task.CompletedTask;
        }
    }
}

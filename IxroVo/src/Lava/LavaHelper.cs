/*
 * Builds the merge fields a template renders against from the shared app state: device data, app
 * values, the signed-in person when one exists, the requested device theme, and the current page
 * contexts.
 */
using System;
using System.Collections.Generic;
using Humanizer;
using Microsoft.Maui.Controls;
using IxroVo.Models;

namespace IxroVo.Lava
{
    public static class LavaHelper
    {
        public static IDictionary<string, object> GetCommonMergeFields()
        {
            var mergeObjects = new Dictionary<string, object>
            {
                { "Device", AppState.Current.DeviceData },
                { "AppValues", AppState.Current.AppValues }
            };

            if ( AppState.Current.CurrentPerson != null )
            {
                mergeObjects.Add( "CurrentPerson", AppState.Current.CurrentPerson );
            }

            mergeObjects.Add( "DeviceTheme", Microsoft.Maui.Controls.Application.Current.RequestedTheme );

            var contexts = new Dictionary<string, object>();

            var sqlitePageContexts = AppState.Current.CurrentContexts;
            // Each context becomes an entry under "Context", keyed by its name and holding only
            // its Guid; Add throws if two contexts share a name.
            foreach ( var sqlitePageContext in sqlitePageContexts )
            {
                contexts.Add( sqlitePageContext.Name, new Dictionary<string, object>
                {
                    { "Guid", sqlitePageContext.Guid },
                } );
            }

            mergeObjects.Add( "Context", contexts );

            return mergeObjects;
        }
    }
}

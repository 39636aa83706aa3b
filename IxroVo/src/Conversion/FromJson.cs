using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxroVo.Utilities.Dynamic;
using System.Collections;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Takes a JSON string and converts it to a dynamic object structure.
    /// Intended usage is as a source for ItemsSource in list views.
    /// </summary>
    /// <example>
    /// ItemsSource="{conv:FromJson {x:Static Shared:AgeGroups.BrainInBehind}}"
    /// </example>
    [D.ContentProperty( "Content" )]
    public class FromJson : X.IMarkupExtension<object>
    {
        /// <summary>
        /// Gets or sets the content data in JSON format.
        /// </summary>
        /// <value>
        /// The content data in JSON format.
        /// </value>
        public string Content
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should return data to be grouped by.
        /// </summary>
        /// <value>
        /// The name of the group by property.
        /// </value>
        public string GroupByPropertyName
        {
            get; set;
        }

        /// <summary>
        /// Provides the value of the convert from JSON call.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue( IServiceProvider serviceProvider )
        {
            // Content must hold valid JSON; parsing throws otherwise.
            var jsonToken = JToken.Parse( Content );
            var jsonObject = ConvertJsonToken( jsonToken );

            // Grouping applies only when the result is a list; a single object is returned
            // ungrouped.
            if ( GroupByPropertyName.IsNotNullOrWhiteSpace() )
            {
                if ( jsonObject is ICollection<object> )
                {
                    return GetGroupedData( ( ICollection<object> ) jsonObject, GroupByPropertyName );
                }
            }

            // A JSON null yields an empty DictionaryModel instead of null.
            return jsonObject ?? new DictionaryModel();
        }

        /// <summary>
        /// Helper class to potentially group our data.
        /// </summary>
        public class GroupedDataSource : List<object>
        {
            /// <summary>
            /// Gets or sets the name of the group.
            /// </summary>
            /// <value>
            /// The name of the group.
            /// </value>
            public string GroupName
            {
                get; set;
            }

            public GroupedDataSource( List<object> existingList, string groupName )
            {
                AddRange( existingList );

                GroupName = groupName;
            }
        }

        /// <summary>
        /// Gets the grouped data.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="groupByProperty">The group by property.</param>
        /// <returns></returns>
        private static List<GroupedDataSource> GetGroupedData( ICollection<object> items, string groupByProperty )
        {
            // Get all the groups.
            var groups = items
                .Where( o => o.GetPropertyValue(groupByProperty) != null )
                .Select( o => new
                {
                    GroupName = o.GetPropertyValue(groupByProperty)
                } )
                .Distinct();

            // Each item in this list will be its own section.
            var sections = new List<GroupedDataSource>();

            // Loop through all the available groups.
            foreach ( var group in groups )
            {
                // Find all the items that are apart of this group
                var listForGroup = items.Where( dm =>
                {
                    // Every item is cast to DictionaryModel, so the list must hold only JSON
                    // objects; a match needs the value's string form to equal the group name's
                    // string form.
                    if ( ( ( DictionaryModel ) dm ).TryGetValue( groupByProperty, out var groupProperty ) && groupProperty.ToStringSafe().IsNotNullOrWhiteSpace() && groupProperty.ToString() == group.GroupName.ToStringSafe() )
                    {
                        return true;
                    }

                    return false;
                } );

                // ToList copies the matches, so each section holds its own items.
                sections.Add( new GroupedDataSource( listForGroup.ToList<object>(), group.GroupName.ToStringSafe() ) );
            }

            return sections;
        }

        /// <summary>
        /// Converts the given token into a real .NET object.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        private object ConvertJsonToken( JToken token )
        {
            // JSON objects become DictionaryModel, arrays become List of object, and anything else
            // becomes its plain value.
            if ( token.Type == JTokenType.Object )
            {
                // For objects, we want to convert them into a dictionary of key value pairs.
                var dict = token.Children<JProperty>().ToDictionary(
                    p => p.Name,
                    p => ConvertJsonToken( p.Value ) );

                // Above, for any nested object arrays we will get a fully populated dictionary. However, we want the inner objects to be more dynamic.
                // We do not want to traverse any deeper so we create this DictionaryModel at this level and return it.
                return new DictionaryModel( dict );
            }
            else if ( token.Type == JTokenType.Array )
            {
                // For arrays we need to create a list and convert each token inside of it.
                return token.Select( ConvertJsonToken ).ToList();
            }

            // This should be more basic types.
            return ( ( JValue ) token ).Value;
        }
    }
}

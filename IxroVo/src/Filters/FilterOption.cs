/*
 * Plain settable options for one filter; Values starts as an empty list and BlankOptionText as an
 * empty string, so neither is null unless assigned.
 */
using System.Collections;
using System.Collections.Generic;

using Microsoft.Maui.Controls;

using IxroVo.Cms;

namespace IxroVo.Filters
{
    /// <summary>
    /// In XAML, child elements placed inside this class fill Values.
    /// </summary>
    [ContentProperty( nameof( Values ) )]
    public class FilterOption
    {
        public string Name { get; set; }

        public string Property { get; set; }

        public FilterType FilterType { get; set; }

        public bool MatchOnEmptyValue { get; set; }

        public ICollection<Parameter> Values { get; set; } = new List<Parameter>();

        public string BlankOptionText { get; set; } = string.Empty;
    }
}

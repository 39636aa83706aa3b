using IxroVo.Cms;

namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// A search result the person opened earlier, kept in the search history.
    /// </summary>
    public class HistoricalSearchItem
    {
        /// <summary>
        /// Gets or sets the unique identifier of the result.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the key the detail page is opened with.
        /// </summary>
        public string DetailKey { get; set; }

        /// <summary>
        /// Gets or sets when the result was opened.
        /// </summary>
        public DateTime SearchedDateTime { get; set; }

        /// <summary>
        /// Gets the values the result is shown with.
        /// </summary>
        public HistoricalSearchValueList Values { get; set; } = new HistoricalSearchValueList();
    }

    /// <summary>
    /// The named values of a historical search item.
    /// </summary>
    public class HistoricalSearchValueList : List<HistoricalSearchValue>
    {
        /// <summary>
        /// Adds the name and value of a parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Add( Parameter parameter )
        {
            Add( new HistoricalSearchValue { Name = parameter.Name, Value = parameter.Value?.ToString() } );
        }
    }

    /// <summary>
    /// A named value of a historical search item.
    /// </summary>
    public class HistoricalSearchValue
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }
    }
}

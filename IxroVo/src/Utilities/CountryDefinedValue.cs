using IxroVo.Models;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A country with its address labels and its states.
    /// </summary>
    public class CountryDefinedValue
    {
        /// <summary>
        /// Gets the abbreviation of the country, e.g. <c>US</c>.
        /// </summary>
        public string Abbreviation { get; }

        /// <summary>
        /// Gets the name of the country.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the label of the city field.
        /// </summary>
        public string CityLabel { get; }

        /// <summary>
        /// Gets the label of the state field.
        /// </summary>
        public string StateLabel { get; }

        /// <summary>
        /// Gets the label of the postal code field.
        /// </summary>
        public string PostalCodeLabel { get; }

        /// <summary>
        /// Gets the states of the country.
        /// </summary>
        public IReadOnlyList<StateDefinedValue> States { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryDefinedValue"/> class.
        /// </summary>
        /// <param name="country">The defined value of the country.</param>
        /// <param name="states">The defined values of its states.</param>
        public CountryDefinedValue( LocalDefinedValue country, IEnumerable<LocalDefinedValue> states )
        {
            Abbreviation = country.Value;
            Name = country.Description;
            CityLabel = country.GetAttributeValue( "CityLabel" );
            StateLabel = country.GetAttributeValue( "StateLabel" );
            PostalCodeLabel = country.GetAttributeValue( "PostalCodeLabel" );
            States = states.Select( s => new StateDefinedValue( s ) ).ToList();
        }
    }
}

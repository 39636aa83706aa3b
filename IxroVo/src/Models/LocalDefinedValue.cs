using Rock.Common.Mobile;
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalDefinedValue : Entity<LocalDefinedValue>
    {
        /// <summary>
        /// Fixed identifiers to compare against DefinedTypeGuid, or against a value's own guid.
        /// </summary>
        public static class DefinedTypes
        {
            public static readonly Guid Countries = new Guid( "D7979EA1-44E9-46E2-BF37-DDAF7F741378" );
            public static readonly Guid AddressState = new Guid( "C3A20D2D-AEAF-4E2B-A1D9-2E072CEFC2BB" );
            public static readonly Guid PersonMaritalStatus = new Guid( "b4b92c3f-a935-40e1-a00b-ba484ead613b" );
        }

        public static class DefinedValues
        {
            public static readonly Guid PersonMaritalStatusMarried = new Guid( "5fe5a540-7d9f-433e-b47e-4229d1472248" );
            public static readonly Guid PersonMaritalStatusSingle = new Guid( "f19fc180-fe8f-4b72-a59c-8013e3b0eb0d" );
            public static readonly Guid PersonMaritalStatusDivorced = new Guid( "3b689240-24c2-434b-a7b9-a4a6cba7928c" );
        }

        /// <summary>
        /// Holds all attribute instances.
        /// </summary>
        private Dictionary<string, MobileAttributeValue> _attributes;

        /// <summary>
        /// The guid of the defined type this defined value belongs to.
        /// </summary>
        public Guid DefinedTypeGuid { get; set; }

        /// <summary>
        /// The value of the defined value, this is usually short and generally shouldn't change.
        /// Do not store information here that may change in the future.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The description for the defined value.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The local store of all attributes as a Json value.
        /// </summary>
        public string AttributesStore { get; set; }

        /// <summary>
        /// The attribute values of the defined value.
        /// </summary>
        [Ignore]
        public Dictionary<string, MobileAttributeValue> Attributes
        {
            get
            {
                // If AttributesStore is null the cache stays null, so every later read tries to
                // parse again.
                if ( _attributes == null )
                {
                    _attributes = AttributesStore?.FromJsonOrNull<Dictionary<string, MobileAttributeValue>>();
                }
                return _attributes;
            }
            set
            {
                // A null value is stored as an empty dictionary, so AttributesStore becomes JSON
                // rather than null.
                _attributes = value ?? new Dictionary<string, MobileAttributeValue>();

                // Changes made inside the returned dictionary are not written to AttributesStore.
                // Assign the property again to save them.
                AttributesStore = _attributes.ToJson();
            }
        }

        /// <summary>
        /// Gets the named attribute value, or <c>string.Empty</c> if the attribute key doesn't exist.
        /// </summary>
        /// <param name="key">The key of the attribute to be retrieved.</param>
        /// <returns>The attribute value of an empty string if the key doesn't exist.</returns>
        public string GetAttributeValue( string key )
        {
            // A null dictionary, a missing key or a null Value all give string.Empty. For example,
            // if "Code" is absent, the result is "".
            return Attributes?.GetValueOrDefault( key, null )?.Value ?? string.Empty;
        }

        /// <summary>
        /// Gets the named attribute formatted value, or <c>string.Empty</c> if the attribute key doesn't exist.
        /// </summary>
        /// <param name="key">The key of the attribute to be retrieved.</param>
        /// <returns>The attribute formatted value of an empty string if the key doesn't exist.</returns>
        public string GetAttributeFormattedValue( string key )
        {
            return Attributes?.GetValueOrDefault( key, null )?.FormattedValue ?? string.Empty;
        }
    }

    public static class LocalDefinedValueService
    {
        private static readonly Service<LocalDefinedValue> _service;

        static LocalDefinedValueService()
        {
            _service = new Service<LocalDefinedValue>();
        }

        public static IEnumerable<LocalDefinedValue> All()
        {
            return _service.All();
        }

        /// <summary>
        /// Returns the values of one defined type, or an empty set if the type has none stored.
        /// </summary>
        public static IEnumerable<LocalDefinedValue> GetByDefinedType( Guid definedTypeGuid )
        {
            return _service.Where( a => a.DefinedTypeGuid == definedTypeGuid );
        }

        public static LocalDefinedValue Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalDefinedValue Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalDefinedValue item )
        {
            _service.Save( item );
        }

        public static void SaveAll( IEnumerable<LocalDefinedValue> items )
        {
            _service.SaveAll( items );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}

/*
 * Stores the signed-in person as a SQLite row. Lists, attribute values and the home address are
 * kept in text columns as comma-joined Guids or JSON. They are exposed through [Ignore] properties
 * that convert on each read or write. Attribute values and the home address are parsed once and
 * then cached in private fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rock.Common.Mobile;
using Rock.Common.Mobile.Enums;
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalPerson : Entity<LocalPerson>
    {
        /// <summary>
        /// Cache for AttributeValues; it matches AttributeValuesStore only while values are set
        /// through AttributeValues.
        /// </summary>
        private Dictionary<string, MobileAttributeValue> _attributeValues;

        private MobileAddress _homeAddress;

        public int PersonAliasId { get; set; }

        public Guid PersonAliasGuid { get; set; }

        public int PersonId { get; set; }

        public string AlternateId { get; set; }

        [MaxLength( 50 )]
        public string FirstName { get; set; }

        [MaxLength( 50 )]
        public string NickName { get; set; }

        [MaxLength( 50 )]
        public string LastName { get; set; }

        [Ignore]
        public string FullName
        {
            get
            {
                // The nickname wins when not blank: NickName "Jo", FirstName "Joanna", LastName
                // "Lee" gives "Jo Lee".
                if ( NickName.IsNotNullOrWhiteSpace() )
                {
                    return NickName + " " + LastName;
                }

                return FirstName + " " + LastName;
            }
        }

        public Gender Gender { get; set; }

        [MaxLength( 75 )]
        public string Email { get; set; }

        public DateTime? BirthDate { get; set; }

        [MaxLength( 500 )]
        public string PhotoUrl { get; set; }

        [MaxLength( 20 )]
        public string MobilePhone { get; set; }

        [MaxLength( 20 )]
        public string HomePhone { get; set; }

        public Guid? CampusGuid { get; set; }

        [MaxLength( 200 )]
        public string AuthToken { get; set; }

        public string SecurityGroupGuidsStore { get; set; }

        public string PersonalizationSegmentGuidsStore { get; set; }

        public string AttributeValuesStore { get; set; }

        public string HomeAddressStore { get; set; }

        [Ignore]
        public List<Guid> SecurityGroupGuids
        {
            get
            {
                // Splits on commas and drops empty pieces and any piece that is not a Guid, so
                // "x,,<guid>" yields one Guid and a null column yields an empty list.
                return ( PersonalizationSegmentGuidsStore ?? string.Empty ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries )
                    .Select( a => a.AsGuidOrNull() )
                    .Where( a => a.HasValue )
                    .Select( a => a.Value )
                    .ToList();
            }
            set
            {
                PersonalizationSegmentGuidsStore = string.Join( ",", value );
            }
        }

        [Ignore]
        public List<Guid> PersonalizationSegmentGuids
        {
            get
            {
                return ( SecurityGroupGuidsStore ?? string.Empty ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries )
                    .Select( a => a.AsGuidOrNull() )
                    .Where( a => a.HasValue )
                    .Select( a => a.Value )
                    .ToList();
            }
            set
            {
                SecurityGroupGuidsStore = string.Join( ",", value );
            }
        }

        [Ignore]
        public Dictionary<string, MobileAttributeValue> AttributeValues
        {
            get
            {
                // Parsing happens only while the cache is empty and the column has text;
                // unreadable JSON caches an empty dictionary, while an empty column returns null.
                if ( _attributeValues == null && !string.IsNullOrEmpty( AttributeValuesStore ) )
                {
                    _attributeValues = AttributeValuesStore.FromJsonOrNull<Dictionary<string, MobileAttributeValue>>() ?? new Dictionary<string, MobileAttributeValue>();
                }

                return _attributeValues;
            }
            set
            {
                _attributeValues = value;
                // Writing through here updates both cache and column; null clears the column to an
                // empty string.
                AttributeValuesStore = value != null ? value.ToJson() : string.Empty;
            }
        }

        [Ignore]
        public MobileAddress HomeAddress
        {
            get
            {
                if ( _homeAddress == null && !string.IsNullOrEmpty( HomeAddressStore ) )
                {
                    // Unlike AttributeValues, unreadable JSON leaves null here, so parsing is
                    // tried again on the next read.
                    _homeAddress = HomeAddressStore.FromJsonOrNull<MobileAddress>();
                }

                return _homeAddress;
            }
            set
            {
                _homeAddress = value;
                HomeAddressStore = value != null ? value.ToJson() : string.Empty;
            }
        }
    }
}

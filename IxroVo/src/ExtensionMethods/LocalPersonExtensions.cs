/*
 * Turns a stored LocalPerson into a new MobilePerson by copying its fields one to one.
 */
using System;
using Rock.Common.Mobile;
using IxroVo.Models;

namespace IxroVo.ExtensionMethods
{
    internal static class LocalPersonExtensions
    {
        /// <summary>
        /// A null person throws NullReferenceException at the first property read, because nothing
        /// checks for it.
        /// </summary>
        internal static MobilePerson ToMobilePerson( this LocalPerson person )
        {
            // PersonGuid is the only field whose name differs from its source: it is filled from
            // the person's Guid.
            return new MobilePerson
            {
                PersonAliasId = person.PersonAliasId,
                AlternateId = person.AlternateId,
                AttributeValues = person.AttributeValues,
                AuthToken = person.AuthToken,
                BirthDate = person.BirthDate,
                CampusGuid = person.CampusGuid,
                Email = person.Email,
                FirstName = person.FirstName,
                LastName = person.LastName,
                Gender = person.Gender,
                HomeAddress = person.HomeAddress,
                HomePhone = person.HomePhone,
                MobilePhone = person.MobilePhone,
                NickName = person.NickName,
                PersonalizationSegmentGuids = person.PersonalizationSegmentGuids,
                PersonGuid = person.Guid,
                PersonId = person.PersonId,
                PhotoUrl = person.PhotoUrl,
                PersonAliasGuid = person.PersonAliasGuid,
                SecurityGroupGuids = person.SecurityGroupGuids
            };
        }
    }
}

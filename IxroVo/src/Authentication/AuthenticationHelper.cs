using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.Security.Authentication;
using IxroVo.Security;

namespace IxroVo.Authentication
{
    /// <summary>
    /// Providers are cached per process, so the first call decides the tenant, client and domain
    /// for all later calls.
    /// </summary>
    internal static class AuthenticationHelper
    {
        #region Fields

        private static IAuthenticationProvider _entraProvider;

        private static IAuthenticationProvider _auth0Provider;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Gets the <see cref="IxroVo.Authentication.EntraAuthenticationProvider"/>.
        /// </summary>
        public static IAuthenticationProvider GetMicrosoftEntraAuthProvider( string tenantId, string clientId )
        {
            // Later calls with a different tenant or client id still get the first instance,
            // because the arguments are ignored once it exists.
            if ( _entraProvider == null )
            {
                _entraProvider = new EntraAuthenticationProvider( tenantId, clientId );
            }

            return _entraProvider;
        }

        /// <summary>
        /// Gets the <see cref="IxroVo.Authentication.Auth0AuthenticationProvider"/>.
        /// </summary>
        public static IAuthenticationProvider GetAuth0Provider( string clientId, string domain )
        {
            // An Auth0 provider built with a blank client id or domain has no client but is still
            // cached, and later calls return that same instance.
            if ( _auth0Provider == null )
            {
                _auth0Provider = new Auth0AuthenticationProvider( clientId, domain );
            }

            return _auth0Provider;
        }

        /// <summary>
        /// Gets the <see cref="ExternalAuthenticationUserInfoBag" /> from the claims in a provider specific format.
        /// </summary>
        /// <param name="provider">The provider type.</param>
        /// <param name="claims">The claims.</param>
        /// <returns>The <see cref="ExternalAuthenticationUserInfoBag"/> with user info of the user. This bag won't have specific provider data available.</returns>
        public static ExternalAuthenticationUserInfoBag GetGenericUserInfoFromClaims( SupportedAuthenticationProvider provider, List<Claim> claims )
        {
            // Provider claim names vary, so several spellings are accepted and the first matching
            // claim in list order wins. For example, when both "first_name" and "given_name" are
            // present, the earlier one in the list is used.
            var firstNameEligibleKeys = new[] {"firstname", "first_name", "given_name"};
            var lastNameEligibleKeys = new[] {"lastname", "last_name", "family_name"};
            var phoneNumberEligibleKeys = new[] { "phone", "phonenumber", "phone_number" };
            var dateOfBirthEligibleKeys = new[] { "birthday", "birth_date", "birthdate", "date_of_birth" };

            var firstName = claims.FirstOrDefault( c => firstNameEligibleKeys.Contains( c.Type ) )?.Value;
            var lastName = claims.FirstOrDefault( c => lastNameEligibleKeys.Contains( c.Type ) )?.Value;
            var phoneNumber = claims.FirstOrDefault( c => phoneNumberEligibleKeys.Contains( c.Type ) )?.Value;
            var updatedAt = claims.FirstOrDefault( c => c.Type == "updated_at" )?.Value;
            var nickName = claims.FirstOrDefault( c => c.Type == "nickname" )?.Value;
            var email = claims.FirstOrDefault( c => c.Type == "email" )?.Value;
            var photo = claims.FirstOrDefault( c => c.Type == "picture" )?.Value;
            var emailVerified = claims.FirstOrDefault( c => c.Type == "email_verified" )?.Value.AsBooleanOrNull();
            var foreignKey = claims.FirstOrDefault( c => c.Type == "sub" )?.Value;
            // Gender is first parsed as an enum name, and only if that fails is the lowercase
            // string check below tried.
            var gender = claims.FirstOrDefault( c => c.Type == "gender" )?.Value.ConvertToEnumOrNull<Gender>();
            var dateOfBirth = claims.FirstOrDefault( c => dateOfBirthEligibleKeys.Contains( c.Type ) )?.Value.AsDateTimeOffsetOrNull();

            //
            // As a fallback, try to transform the claim's 'gender' type to a Gender based on their string value.
            //
            if ( gender == null && claims.FirstOrDefault( c => c.Type == "gender" )?.Value is string genderString && genderString.IsNotNullOrWhiteSpace() )
            {
                // Only the exact lowercase strings "male" and "female" are mapped; any other value
                // leaves gender null, which later becomes Unknown.
                if ( genderString == "male" )
                {
                    gender = Gender.Male;
                }
                else if ( genderString == "female" )
                {
                    gender = Gender.Female;
                }
            }

            // The email is treated as unverified when no email_verified claim exists, and the update
            // time falls back to the current time when updated_at is absent or unparsable.
            var userInfo = new ExternalAuthenticationUserInfoBag
            {
                FirstName = firstName,
                LastName = lastName,
                Email = email,
                EmailVerified = emailVerified ?? false,
                ForeignKey = foreignKey,
                Gender = gender ?? Gender.Unknown,
                NickName = nickName,
                PhoneNumber = phoneNumber,
                Picture = photo,
                UpdatedAt = updatedAt.AsDateTimeOffsetOrNull() ?? RockDateTime.Now,
                BirthDate = dateOfBirth,
                Provider = provider
            };

            return userInfo;
        }
        #endregion Methods
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using Fluid;
using Fluid.Ast;
using Fluid.Values;
using Microsoft.Maui.Controls;
using Rock.Common.Mobile;
using Rock.Lava.Fluid;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.Utilities;

namespace IxroVo.Lava
{
    public static class RockFilters
    {
        public static FluidValue CalculateColorPair(FluidValue input, FilterArguments arguments, TemplateContext context)
        {
            var inputColor = new RockColor( input.ToObjectValue().ToStringSafe() );
            var colorScheme = ColorScheme.Light;
            var scheme = string.Empty;

            // Only the first argument is read as the scheme.
            if ( !arguments.At( 0 ).IsNil() )
            {
                scheme = arguments.At( 0 ).ToStringValue();
            }

            // Any explicit scheme other than "dark" keeps Light. When no scheme is given, the
            // device's dark mode setting decides.
            if ( scheme.ToLower() == "dark" )
            {
                colorScheme = ColorScheme.Dark;
            }

            if ( scheme.IsNullOrWhiteSpace() && PlatformUtils.Current.DarkMode )
            {
                colorScheme = ColorScheme.Dark;
            }

            return FluidValue.Create( RockColor.CalculateColorPair(inputColor, colorScheme), context.Options );
        }

        public static FluidValue XamlWrap( FluidValue input, FilterArguments arguments, TemplateContext context )
        {
            return FluidValue.Create( $"<![CDATA[{input.ToStringValue()}]]>", context.Options );
        }

        /// <summary>
        /// Appends the current person's impersonation token to the input string. This token is used will log in as the current person when the resulting
        /// URL is visited.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="arguments">First optional argument is an integer for the number of minutes before the token expires. Second argument is an
        /// integer for the number of times the token can be used to log in. Last argument is the Page.Id value that can be used with that token (this
        /// also needs to be in the second argument).</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static FluidValue PersonImpersonationToken( FluidValue input, FilterArguments arguments, TemplateContext context )
        {
            // When nobody is signed in, the input is returned unchanged and no token is requested.
            var value = input.ToStringValue();

            if ( AppState.Current.CurrentPerson == null )
            {
                return FluidValue.Create( value, context.Options );
            }

            DateTimeOffset? expireDateTime = null;
            int? usageLimit = null;
            int? pageId = null;

            if ( !arguments.At( 0 ).IsNil() )
            {
                // A non-numeric timeout goes through AsInteger. The expiry is measured from the
                // current time.
                var timeoutMinutes = arguments.At( 0 ).ToStringValue().AsInteger();
                expireDateTime = DateTimeOffset.Now.AddMinutes( timeoutMinutes );
            }

            if ( !arguments.At( 1 ).IsNil() )
            {
                usageLimit = (int)( arguments.At( 1 ).ToNumberValue() );
            }

            if ( !arguments.At( 2 ).IsNil() )
            {
                pageId = (int)( arguments.At( 2 ).ToNumberValue() );
            }

            // Blocks rendering until the server returns the token, because filters here are
            // synchronous.
            var token = Task.Run( async () =>
            {
                return await ApplicationApi.GetPersonImpersonationToken( expireDateTime, usageLimit, pageId );
            } ).Result;

            // With empty input, the filter outputs the bare token.
            if ( value.IsNullOrWhiteSpace() )
            {
                return FluidValue.Create( token, context.Options );
            }

            // The token is appended as a further query parameter if the URL already has one. For
            // example, "a?x=1" becomes "a?x=1&rckipid=T" and "a" becomes "a?rckipid=T".
            if ( value.Contains( "?" ) )
            {
                return FluidValue.Create( $"{value}&rckipid={token}", context.Options );
            }
            else
            {
                return FluidValue.Create( $"{value}?rckipid={token}", context.Options );
            }
        }

        /// <summary>
        /// Moves a date into the organization's time zone. Input that is not a date is passed
        /// through unchanged.
        /// </summary>
        public static FluidValue ToOrganizationTime( FluidValue input, FilterArguments arguments, TemplateContext context )
        {
            var dateValue = input.ToObjectValue();

            var organizationTimeZoneInfo = AppState.Current.OrganizationTimeZoneInfo;

            if ( dateValue is DateTimeOffset )
            {
                var dateTimeOffsetValue = ( DateTimeOffset ) dateValue;

                // Change the offset of the date without changing the hour/minute/etc
                return FluidValue.Create( dateTimeOffsetValue.ToOffset( organizationTimeZoneInfo.GetUtcOffset( dateTimeOffsetValue ) ), context.Options );
            }
            else if ( dateValue is DateTime )
            {
                var dateTimeValue = ( DateTime ) dateValue;

                // If the time is in UTC convert it to Local time first.
                if ( dateTimeValue.Kind == DateTimeKind.Utc )
                {
                    dateTimeValue = dateTimeValue.ToLocalTime();
                }

                // The shift is the organization's offset minus the offset ToRockDateTimeOffset
                // gives. For example, offsets of -300 and -360 minutes shift the time by +60
                // minutes.
                var minutesToChange = organizationTimeZoneInfo.GetUtcOffset( dateTimeValue ).TotalMinutes - dateTimeValue.ToRockDateTimeOffset().Offset.TotalMinutes;

                var timeSpanToChange = TimeSpan.FromMinutes( minutesToChange );

                // The kind is marked Unspecified so later conversions do not reapply a local or
                // UTC offset.
                return FluidValue.Create( DateTime.SpecifyKind( dateTimeValue.Add( timeSpanToChange ), DateTimeKind.Unspecified ), context.Options );
            }
            else
            {
                return input;
            }
        }

        /// <summary>
        /// Keeps the wall-clock time and attaches the organization's offset for that moment.
        /// </summary>
        public static DateTimeOffset ToRockDateTimeOffset( this DateTime dateTime )
        {
            var unspecifiedDate = DateTime.SpecifyKind( dateTime, DateTimeKind.Unspecified );
            return new System.DateTimeOffset( unspecifiedDate, RockDateTime.OrgTimeZoneInfo.GetUtcOffset( unspecifiedDate ) );
        }

        public static FluidValue Date( FluidValue input, FilterArguments arguments, TemplateContext context )
        {
            if ( input == null || input.IsNil() )
            {
                return input;
            }

            // This filter overrides the built-in "date" filter, which is a subset of 'strftime' capabilities, so we'll use the Rock vesion instead.
            var format = arguments.GetArgumentOrThrow( 1, "format" ).ToStringValue();

            var value = input.ToObjectValue();

            /*
             * Since Fluid TryStringify's "Now", we'll get a "NowFromString" back. Just use Rock's RockDateTime.Now 
             */

            if ( value.ToString() == "Now" )
            {
                value = RockDateTime.Now;
            }

            if (string.IsNullOrWhiteSpace(format))
            {
                return FluidValue.Create(value.ToString(), context.Options);
            }

            // A single character would be read as a .NET standard format. The leading space makes
            // it a custom format, and Trim removes the space afterwards. For example, "d" gives a
            // day number instead of a short date.
            if (format.Length == 1)
            {
                format = " " + format;
            }

            if ( value is DateTimeOffset )
            {
                var dateValue = ( DateTimeOffset ) value;

                // "sd" and "st" are shortcuts for short date and short time.
                if ( format == "sd" )
                {
                    return FluidValue.Create( dateValue.ToString( "d" ), context.Options );
                }
                else if ( format == "st" )
                {
                    return FluidValue.Create( dateValue.ToString( "t" ), context.Options );
                }
                else
                {
                    return FluidValue.Create( dateValue.ToString( format ).Trim(), context.Options );
                }
            }

            DateTime? dateTimeValue;

            if ( value is DateTime )
            {
                dateTimeValue = ( DateTime ) value;
            }
            else
            {
                dateTimeValue = value.ToString().AsDateTime();
            }

            // A value that cannot be read as a date is output as text instead of raising an error.
            if ( !dateTimeValue.HasValue )
            {
                return FluidValue.Create( value.ToString().Trim(), context.Options );
            }
            else if ( format == "sd" )
            {
                return FluidValue.Create( dateTimeValue.Value.ToShortDateString(), context.Options );
            }
            else if ( format == "st" )
            {
                return FluidValue.Create( dateTimeValue.Value.ToShortTimeString(), context.Options );
            }
            else
            {
                return FluidValue.Create( dateTimeValue.Value.ToString( format ).Trim(), context.Options );
            }
        }
    }
}

using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// The search components the smart search block knows how to show results of.
    /// </summary>
    public static class SmartSearchConstants
    {
        /// <summary>
        /// The person search by name.
        /// </summary>
        public static readonly Guid PersonNameSearchComponent = new Guid( "3E7A4B1C-5F2D-4C8E-9A61-0B7D2E4F6C11" );

        /// <summary>
        /// The person search by phone number.
        /// </summary>
        public static readonly Guid PersonPhoneSearchComponent = new Guid( "3E7A4B1C-5F2D-4C8E-9A61-0B7D2E4F6C12" );

        /// <summary>
        /// The person search by email address.
        /// </summary>
        public static readonly Guid PersonEmailSearchComponent = new Guid( "3E7A4B1C-5F2D-4C8E-9A61-0B7D2E4F6C13" );

        /// <summary>
        /// The group search by name.
        /// </summary>
        public static readonly Guid GroupNameSearchComponent = new Guid( "3E7A4B1C-5F2D-4C8E-9A61-0B7D2E4F6C21" );

        /// <summary>
        /// The search components whose results are people.
        /// </summary>
        public static readonly IReadOnlyList<Guid> SupportedPersonSearchComponents = new[] { PersonNameSearchComponent, PersonPhoneSearchComponent, PersonEmailSearchComponent };

        /// <summary>
        /// The search components whose results are groups.
        /// </summary>
        public static readonly IReadOnlyList<Guid> SupportedGroupSearchComponents = new[] { GroupNameSearchComponent };
    }
}

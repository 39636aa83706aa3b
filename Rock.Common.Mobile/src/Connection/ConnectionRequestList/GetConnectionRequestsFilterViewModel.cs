/*
 * Filter for the request list. By default it shows only my connections in the active state, with
 * no campus, no past-due limit and no sort set.
 */
using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList
{
    public class GetConnectionRequestsFilterViewModel
    {
        public bool OnlyMyConnections { get; set; } = true;

        public Guid? CampusGuid { get; set; }

        public bool OnlyPastDue { get; set; }

        /// <summary>
        /// Starts as a one-item list holding Active, so an unchanged filter asks for active
        /// requests only.
        /// </summary>
        public List<ConnectionState> ConnectionStates { get; set; } = new List<ConnectionState> { ConnectionState.Active };

        public ConnectionRequestViewModelSortProperty? SortProperty { get; set; }
    }
}

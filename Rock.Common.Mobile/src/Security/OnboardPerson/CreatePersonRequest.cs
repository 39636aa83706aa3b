using System;

namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// Asks the server to create or update the person at the end of onboarding.
    /// </summary>
    public class CreatePersonRequest
    {
        /// <summary>
        /// The state the server returned from the last request.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// The unique identifier of this device.
        /// </summary>
        public Guid? PersonalDeviceGuid { get; set; }

        /// <summary>
        /// The details gathered.
        /// </summary>
        public OnboardDetails Details { get; set; }
    }
}

using System;
using System.Collections.Generic;

using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupMemberEdit
{
    /// <summary>
    /// The Group Member Edit designed settings
    /// </summary>
    public class GetMemberDataResult
    {
        /// <summary>
        /// Gets or sets the header content.
        /// </summary>
        /// <value>
        /// The header content.
        /// </value>
        public string HeaderContent { get; set; }

        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        public List<ListItemViewModel> Roles { get; set; }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>
        /// The fields.
        /// </value>
        public List<MobileField> Fields { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can delete.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can delete; otherwise, <c>false</c>.
        /// </value>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can archive.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can archive; otherwise, <c>false</c>.
        /// </value>
        public bool CanArchive { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the role unique identifier.
        /// </summary>
        /// <value>
        /// The role unique identifier.
        /// </value>
        public Guid RoleGuid { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public GroupMemberStatus MemberStatus { get; set; }

        /// <summary>
        /// Gets or sets a note.
        /// </summary>
        /// <value>
        /// The note.
        /// </value>
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the communicationpreference.
        /// </summary>
        /// <value>
        /// The communication preference.
        /// </value>
        public CommunicationType CommunicationPreference { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this member has multiple Roles.
        /// </summary>
        /// <value>
        /// <c>true</c> if this member has multiple Roles; otherwise, <c>false</c>.
        /// </value>
        public bool HasMultipleRoles { get; set; }
    }

    /// <summary>
    /// The view model for a Group Member on the Edit block
    /// </summary>
    public class MemberDataViewModel
    {
        /// <summary>
        /// Gets or sets the role unique identifier.
        /// </summary>
        /// <value>
        /// The role unique identifier.
        /// </value>
        public Guid? RoleGuid { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public GroupMemberStatus? MemberStatus { get; set; }

        /// <summary>
        /// Gets or sets the note.
        /// </summary>
        /// <value>
        /// The note.
        /// </value>
        public string Note { get; set; }


        /// <summary>
        /// Gets or sets the field values.
        /// </summary>
        /// <value>
        /// The field values.
        /// </value>
        public Dictionary<string, string> FieldValues { get; set; }

        /// <summary>
        /// Gets or sets the communication preference.
        /// </summary>
        /// <value>
        /// The communication preference.
        /// </value>
        public CommunicationType CommunicationPreference { get; set; }
    }

    /// <summary>
    /// A plain Value/Text pair. Because it lives in this namespace, C# resolves the bare name
    /// ListItemViewModel in this file to this class ahead of the one imported by the using for
    /// Rock.Common.Mobile.ViewModel. As a result, GetMemberDataResult.Roles is a list of this type.
    /// Renaming, moving or removing this class would silently switch Roles to the shared type and
    /// change what this contract carries. Code filling Roles from the shared type must convert each
    /// item.
    /// </summary>
    public class ListItemViewModel
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text { get; set; }
    }
}

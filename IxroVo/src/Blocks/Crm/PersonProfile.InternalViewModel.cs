/*
 * Bindable view models that hold a person's profile data while the profile block shows and edits
 * it. Each mirrors a transfer bag from the shared mobile library, and most offer three
 * conversions: CopyFromBag to build from server data, Copy to make a detached edit copy for a
 * sheet, and ConvertToBag to send back on save. Every property reads and writes through the base
 * class's GetValue and SetValue, so UI bindings see changes. InternalViewModel groups them per
 * block load and derives IsSmsEnabled from the phone number collection.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Rock.Common.Mobile.Blocks.Crm.PersonProfile;
using Rock.Common.Mobile.Enums;
using IxroVo.Utilities;

namespace IxroVo.Blocks.Crm
{
    public partial class PersonProfile
    {
        /// <summary>
        /// State for one load of the block. The page builds a new instance on each reload, and edit
        /// sheets work on copies of its members, replacing them here only after a successful save.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// All phone numbers of the person. Key is the guid of the phone number type.
            /// </summary>
            public ObservableDictionary<Guid, PhoneNumberBagBindable> PhoneNumbers
            {
                get
                {
                    return GetValue<ObservableDictionary<Guid, PhoneNumberBagBindable>>();
                }
                set
                {
                    // The old dictionary is unhooked before the new one is hooked. Otherwise a
                    // replaced dictionary would keep raising IsSmsEnabled notifications for this
                    // model, and each reassignment would add another subscription.
                    var oldValue = GetValue<ObservableDictionary<Guid, PhoneNumberBagBindable>>();

                    if ( oldValue != null )
                    {
                        oldValue.CollectionChanged -= Value_CollectionChanged;
                    }

                    if ( value != null )
                    {
                        value.CollectionChanged += Value_CollectionChanged;
                    }

                    SetValue( value );
                }
            }

            /// <summary>
            /// Any add or remove in the phone dictionary re-announces IsSmsEnabled. Buttons bound
            /// to it can then turn on or off. Changing a flag on an entry already in the dictionary
            /// does not pass through here, which is why a save replaces the whole entry.
            /// </summary>
            private void Value_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
            {
                OnPropertyChanged( nameof( IsSmsEnabled ) );
            }

            /// <summary>
            /// Holds Information about a person's email.
            /// </summary>
            public EmailInfoBagBindable EmailInfo
            {
                get
                {
                    return GetValue<EmailInfoBagBindable>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Holds editable information about a person
            /// </summary>
            public PersonEditViewModel PersonEditViewModel
            {
                get
                {
                    return GetValue<PersonEditViewModel>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Is set to true when the current person is following the person displayed on this block.
            /// </summary>
            public bool IsFollowed
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Information about the uploaded profile image being edited.
            /// </summary>
            public PhotoBag UploadedPhoto
            {
                get
                {
                    return GetValue<PhotoBag>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Determines whether the person has a phone number that has SMS enabled
            /// </summary>
            public bool IsSmsEnabled
            {
                get
                {
                    // Computed on each read, with no backing value. PhoneNumbers must be set
                    // first, since it is enumerated directly. The result is true if any entry has
                    // IsSmsEnabled set.
                    return PhoneNumbers.Any( pn => pn.Value.IsSmsEnabled );
                }
            }

            /// <summary>
            /// The communication preference set.
            /// </summary>
            public CommunicationPreferenceBagBindable CommunicationPreference
            {
                get
                {
                    return GetValue<CommunicationPreferenceBagBindable>();
                }
                set
                {
                    SetValue( value );
                }
            }
        }

        /// <summary>
        /// Editable copy of the person bag. The edit sheet binds its fields to a Copy() of this
        /// object, so the displayed values stay untouched until UpdatePerson succeeds.
        /// </summary>
        private class PersonEditViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// A plain auto-property, unlike the others, so a change raises no notification. It
            /// only identifies the person for saving and for the photo upload.
            /// </summary>
            public Guid Guid { get; set; }

            public string FirstName
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The nickname text box hides this value when it equals FirstName, but the value
            /// itself is kept as set.
            /// </summary>
            public string NickName
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string LastName
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// This and the other nullable Guid fields are bound to pickers through a
            /// Guid-to-string converter.
            /// </summary>
            public Guid? Suffix
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public Guid? ConnectionStatus
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The edit sheet shows the inactive reason and inactive note fields only while this
            /// equals the block's inactive record status value.
            /// </summary>
            public Guid? RecordStatus
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The deceased date field is visible only while this equals the block's deceased
            /// reason value.
            /// </summary>
            public Guid? InactiveReason
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string InactiveNote
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public DateTimeOffset? DeceasedDate
            {
                get
                {
                    return GetValue<DateTimeOffset?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Bound to a picker whose item values are the enum's integer values as strings.
            /// </summary>
            public Gender Gender
            {
                get
                {
                    return GetValue<Gender>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public DateTimeOffset? AnniversaryDate
            {
                get
                {
                    return GetValue<DateTimeOffset?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public DateTimeOffset? BirthDate
            {
                get
                {
                    return GetValue<DateTimeOffset?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public Guid? MaritalStatus
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public Guid? Grade
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Used as the image source for the current photo in the edit sheet. A new photo goes
            /// through UploadedPhoto and a separate upload, not through this field.
            /// </summary>
            public string PhotoUrl
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Copies the data from a <see cref="PersonBag"/> object.
            /// </summary>
            /// <param name="personBag"></param>
            public static PersonEditViewModel CopyFromBag( PersonBag personBag )
            {
                // Maps each bag field by name. personBag must be non-null because every field is
                // read from it.
                return new PersonEditViewModel
                {
                    Guid = personBag.Guid,
                    FirstName = personBag.FirstName,
                    LastName = personBag.LastName,
                    ConnectionStatus = personBag.ConnectionStatus,
                    RecordStatus = personBag.RecordStatus,
                    DeceasedDate = personBag.DeceasedDate,
                    InactiveReason = personBag.InactiveReason,
                    InactiveNote = personBag.InactiveNote,
                    NickName = personBag.NickName,
                    Suffix = personBag.Suffix,
                    BirthDate = personBag.BirthDate,
                    Gender = personBag.Gender,
                    Grade = personBag.Grade,
                    MaritalStatus = personBag.MaritalStatus,
                    AnniversaryDate = personBag.AnniversaryDate,
                    PhotoUrl = personBag.PhotoUrl
                };
            }

            /// <summary>
            /// Builds a separate instance with the same values. The edit sheet can then change it
            /// freely, and Cancel simply restores the original reference.
            /// </summary>
            public PersonEditViewModel Copy()
            {
                return new PersonEditViewModel
                {
                    Guid = this.Guid,
                    FirstName = this.FirstName,
                    LastName = this.LastName,
                    Suffix = this.Suffix,
                    ConnectionStatus = this.ConnectionStatus,
                    RecordStatus = this.RecordStatus,
                    DeceasedDate = this.DeceasedDate,
                    InactiveReason = this.InactiveReason,
                    InactiveNote = this.InactiveNote,
                    NickName = this.NickName,
                    BirthDate = this.BirthDate,
                    Gender = this.Gender,
                    MaritalStatus = this.MaritalStatus,
                    Grade = this.Grade,
                    AnniversaryDate = this.AnniversaryDate,
                    PhotoUrl = this.PhotoUrl
                };
            }

            /// <summary>
            /// Builds the PersonBag sent with the UpdatePerson block action. It carries the same
            /// sixteen fields that CopyFromBag reads.
            /// </summary>
            public PersonBag ConvertToBag()
            {
                return new PersonBag
                {
                    Guid = this.Guid,
                    FirstName = this.FirstName,
                    LastName = this.LastName,
                    Suffix = this.Suffix,
                    ConnectionStatus = this.ConnectionStatus,
                    RecordStatus = this.RecordStatus,
                    DeceasedDate = this.DeceasedDate,
                    InactiveReason = this.InactiveReason,
                    InactiveNote = this.InactiveNote,
                    NickName = this.NickName,
                    BirthDate = this.BirthDate,
                    Gender = this.Gender,
                    MaritalStatus = this.MaritalStatus,
                    Grade = this.Grade,
                    AnniversaryDate = this.AnniversaryDate,
                    PhotoUrl = this.PhotoUrl
                };
            }
        }

        /// <summary>
        /// Edit model for the communication preference sheet. It wraps a single enum value so the
        /// picker can bind to it and Copy can detach it.
        /// </summary>
        private class CommunicationPreferenceBagBindable : ViewModelBindableObject
        {
            public CommunicationType CommunicationType
            {
                get
                {
                    return GetValue<CommunicationType>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Gives the sheet a detached copy, so the displayed preference changes only when
            /// UpdateCommunicationPreferenceAsync stores the copy after a successful save.
            /// </summary>
            public CommunicationPreferenceBagBindable Copy()
            {
                return new CommunicationPreferenceBagBindable
                {
                    CommunicationType = this.CommunicationType,
                };
            }
        }

        /// <summary>
        /// Email fields for the contact panel and the email edit sheet. The Mail action button is
        /// enabled only while Email is non-blank and IsActive is true.
        /// </summary>
        private class EmailInfoBagBindable : ViewModelBindableObject
        {
            /// <summary>
            /// A blank value is shown as "None" in the contact panel.
            /// </summary>
            public string Email
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public EmailPreference EmailPreference
            {
                get
                {
                    return GetValue<EmailPreference>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Bound to a one-option switch list that maps true to a selected "email-is-active"
            /// option.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Copies the data from a <see cref="EmailInfoBag"/> object.
            /// </summary>
            /// <param name="emailInfoBag"></param>
            public static EmailInfoBagBindable CopyFromBag( EmailInfoBag emailInfoBag )
            {
                // emailInfoBag must be non-null because each field is read from it.
                return new EmailInfoBagBindable
                {
                    Email = emailInfoBag.Email,
                    EmailPreference = emailInfoBag.EmailPreference,
                    IsActive = emailInfoBag.IsActive
                };
            }

            /// <summary>
            /// The copy is bound to the email sheet and replaces EmailInfo only after the server
            /// accepts it.
            /// </summary>
            public EmailInfoBagBindable Copy()
            {
                return new EmailInfoBagBindable
                {
                    Email = this.Email,
                    EmailPreference = this.EmailPreference,
                    IsActive = this.IsActive
                };
            }

            /// <summary>
            /// Builds the EmailInfoBag sent with the UpdatePersonEmail block action.
            /// </summary>
            public EmailInfoBag ConvertToBag()
            {
                return new EmailInfoBag
                {
                    Email = this.Email,
                    EmailPreference = this.EmailPreference,
                    IsActive = this.IsActive
                };
            }
        }

        /// <summary>
        /// One phone number, stored in the InternalViewModel dictionary under its TypeGuid. It
        /// backs a contact panel row and the phone edit sheet.
        /// </summary>
        private class PhoneNumberBagBindable: ViewModelBindableObject
        {
            /// <summary>
            /// Nullable, and passed through unchanged between the bag, its copies and the bag sent
            /// back.
            /// </summary>
            public Guid? Guid
            {
                get
                {
                    return GetValue<Guid?>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The dictionary key and the contact panel row key (as a string). After a save, the
            /// row and the dictionary entry are found by this value.
            /// </summary>
            public Guid TypeGuid
            {
                get
                {
                    return GetValue<Guid>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The type's display text, used as the row name and as the edit sheet title.
            /// </summary>
            public string TypeValue
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string PhoneNumber
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string Description
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Feeds InternalViewModel.IsSmsEnabled and picks the number used by the Mobile and
            /// Message buttons.
            /// </summary>
            public bool IsSmsEnabled
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// When true, the panel shows "Unlisted" in place of the number, even if a number is
            /// set.
            /// </summary>
            public bool IsUnlisted
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string CountryCode
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Copies the data from a <see cref="PhoneNumberBag"/> object.
            /// </summary>
            /// <param name="bag"></param>
            public static PhoneNumberBagBindable CopyFromBag( PhoneNumberBag bag )
            {
                // bag must be non-null. TypeGuid is copied here too, since the caller uses it as
                // the dictionary key.
                return new PhoneNumberBagBindable
                {
                    Guid = bag.Guid,
                    PhoneNumber = bag.PhoneNumber,
                    Description = bag.Description,
                    IsSmsEnabled = bag.IsSmsEnabled,
                    IsUnlisted = bag.IsUnlisted,
                    TypeGuid = bag.TypeGuid,
                    CountryCode = bag.CountryCode,
                    TypeValue = bag.TypeValue,
                };
            }

            /// <summary>
            /// The detached copy is edited in the sheet. On save it replaces the dictionary entry,
            /// which raises the collection change that refreshes IsSmsEnabled.
            /// </summary>
            public PhoneNumberBagBindable Copy()
            {
                return new PhoneNumberBagBindable
                {
                    CountryCode = this.CountryCode,
                    PhoneNumber = this.PhoneNumber,
                    Description = this.Description,
                    Guid = this.Guid,
                    IsSmsEnabled = this.IsSmsEnabled,
                    IsUnlisted = this.IsUnlisted,
                    TypeGuid = this.TypeGuid,
                    TypeValue = this.TypeValue,
                };
            }

            /// <summary>
            /// Builds the PhoneNumberBag sent with the UpdatePersonPhoneNumber block action.
            /// </summary>
            public PhoneNumberBag ConvertToBag()
            {
                return new PhoneNumberBag
                {
                    CountryCode = this.CountryCode,
                    PhoneNumber = this.PhoneNumber,
                    Description = this.Description,
                    Guid = this.Guid,
                    IsSmsEnabled = this.IsSmsEnabled,
                    IsUnlisted = this.IsUnlisted,
                    TypeGuid = this.TypeGuid,
                    TypeValue = this.TypeValue,
                };
            }
        }

        /// <summary>
        /// A photo picked in the edit sheet but not yet uploaded.
        /// </summary>
        private class PhotoBag : ViewModelBindableObject
        {
            /// <summary>
            /// The name of the picked file, sent as the filename query parameter of the upload.
            /// </summary>
            public string FileName
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Holds the encoded bytes of the cropped image, not a stream. An empty array means "no
            /// new photo": the visibility converters and UpdatePersonAsync both test its length.
            /// </summary>
            public byte[] CroppedImageStream
            {
                get
                {
                    return GetValue<byte[]>();
                }
                set
                {
                    SetValue( value );
                }
            }
        }
    }
}

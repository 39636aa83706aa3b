using System;
using System.Collections.Generic;

using Rock.Common.Mobile.Enums;

namespace IxroVo.UI.Views.WorkflowEntry
{
    /// <summary>
    /// A control used in Rock workflow forms to record the basic information about a single person,
    /// such as name and email.
    /// </summary>
    public class PersonBasicEntry : Microsoft.Maui.Controls.ContentView
    {
        #region Fields

        /// <summary>
        /// The value of <see cref="LabelPrefix"/>.
        /// </summary>
        private string _labelPrefix = string.Empty;

        /// <summary>
        /// The value of <see cref="IsRequired"/>.
        /// </summary>
        private bool _isRequired = false;

        /// <summary>
        /// The value of <see cref="EmailVisible"/>.
        /// </summary>
        private VisibilityTriState _emailVisible = VisibilityTriState.Hidden;

        /// <summary>
        /// The value of <see cref="MobilePhoneVisible"/>.
        /// </summary>
        private VisibilityTriState _mobilePhoneVisible = VisibilityTriState.Hidden;

        /// <summary>
        /// The value of <see cref="BirthDateVisible"/>.
        /// </summary>
        private VisibilityTriState _birthDateVisible = VisibilityTriState.Hidden;

        /// <summary>
        /// The value of <see cref="GenderVisible"/>.
        /// </summary>
        private VisibilityTriState _genderVisible = VisibilityTriState.Hidden;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the controls should be marked as required.
        /// </summary>
        /// <value>
        /// <c>true</c> if the controls should be marked as required; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequired
        {
            get => _isRequired;
            set
            {
                if ( _isRequired != value )
                {
                    // The changing and changed notifications bracket the field update, so
                    // listeners see the change before and after the fields are refreshed.
                    OnPropertyChanging();
                    _isRequired = value;
                    // Only the first and last name fields follow this flag. The other fields take
                    // their required state from their own visibility setting.
                    UpdateFieldVisibility();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the prefix for controls labels.
        /// </summary>
        /// <value>
        /// The prefix for controls labels.
        /// </value>
        public string LabelPrefix
        {
            get => _labelPrefix;
            set
            {
                if ( _labelPrefix != value )
                {
                    OnPropertyChanging();
                    _labelPrefix = value;
                    UpdateFieldLabels();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the email visibility.
        /// </summary>
        /// <value>
        /// The email visibility.
        /// </value>
        public VisibilityTriState EmailVisible
        {
            get => _emailVisible;
            set
            {
                if ( _emailVisible != value )
                {
                    OnPropertyChanging();
                    _emailVisible = value;
                    UpdateFieldVisibility();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mobile phone visibility.
        /// </summary>
        /// <value>
        /// The mobile phone visibility.
        /// </value>
        public VisibilityTriState MobilePhoneVisible
        {
            get => _mobilePhoneVisible;
            set
            {
                if ( _mobilePhoneVisible != value )
                {
                    OnPropertyChanging();
                    _mobilePhoneVisible = value;
                    UpdateFieldVisibility();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the birthdate visible.
        /// </summary>
        /// <value>
        /// The birthdate visible.
        /// </value>
        public VisibilityTriState BirthDateVisible
        {
            get => _birthDateVisible;
            set
            {
                if ( _birthDateVisible != value )
                {
                    OnPropertyChanging();
                    _birthDateVisible = value;
                    UpdateFieldVisibility();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the gender visible.
        /// </summary>
        /// <value>
        /// The gender visible.
        /// </value>
        public VisibilityTriState GenderVisible
        {
            get => _genderVisible;
            set
            {
                if ( _genderVisible != value )
                {
                    OnPropertyChanging();
                    _genderVisible = value;
                    UpdateFieldVisibility();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the first name field.
        /// </summary>
        /// <value>
        /// The first name field.
        /// </value>
        protected Cms.TextBox FirstNameField { get; private set; }

        /// <summary>
        /// Gets the last name field.
        /// </summary>
        /// <value>
        /// The last name field.
        /// </value>
        protected Cms.TextBox LastNameField { get; private set; }

        /// <summary>
        /// Gets the email field.
        /// </summary>
        /// <value>
        /// The email field.
        /// </value>
        protected Cms.EmailBox EmailField { get; private set; }

        /// <summary>
        /// Gets the mobile phone field.
        /// </summary>
        /// <value>
        /// The mobile phone field.
        /// </value>
        protected Cms.PhoneNumberBox MobilePhoneField { get; private set; }

        /// <summary>
        /// Gets the birthdate field.
        /// </summary>
        /// <value>
        /// The birthdate field.
        /// </value>
        protected Cms.DatePicker BirthDateField { get; private set; }

        /// <summary>
        /// Gets the gender field.
        /// </summary>
        /// <value>
        /// The gender field.
        /// </value>
        protected Cms.Picker GenderField { get; private set; }

        #endregion

        #region Mobile Layout

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // We may already have at attempted to lazy create the fields. This
            // makes sure any properties that were set are pushed down to the
            // fields.
            EnsureFields();
        }

        #endregion

        #region New Layout

        /// <summary>
        /// Creates the fields and child controls that will be used by this
        /// control when the parent is being built.
        /// </summary>
        protected virtual void CreateFields()
        {
            // Changing the field order here changes the order shown in the form. The gender
            // picker's item order matters too, because UpdateFieldVisibility adds and removes
            // Unknown at index 0.
            var fieldContainer = new Cms.FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            };

            FirstNameField = new Cms.TextBox();
            fieldContainer.Fields.Add( FirstNameField );

            LastNameField = new Cms.TextBox();
            fieldContainer.Fields.Add( LastNameField );

            EmailField = new Cms.EmailBox();
            fieldContainer.Fields.Add( EmailField );

            MobilePhoneField = new Cms.PhoneNumberBox();
            fieldContainer.Fields.Add( MobilePhoneField );

            BirthDateField = new Cms.DatePicker();
            fieldContainer.Fields.Add( BirthDateField );

            GenderField = new Cms.Picker();
            // Item values are the enum's integer as a string. SetFieldsFromPerson and
            // UpdatePersonFromFields use the same form, so all three must change together.
            GenderField.Items.Add( new Cms.PickerItem( Gender.Unknown.ConvertToString( true ), Gender.Unknown.ConvertToInt().ToString() ) );
            GenderField.Items.Add( new Cms.PickerItem( Gender.Male.ConvertToString( true ), Gender.Male.ConvertToInt().ToString() ) );
            GenderField.Items.Add( new Cms.PickerItem( Gender.Female.ConvertToString( true ), Gender.Female.ConvertToInt().ToString() ) );
            fieldContainer.Fields.Add( GenderField );

            this.Content = fieldContainer;

            // Update the field labels and visibility so that they reflect
            // the current state.
            UpdateFieldLabels();
            // Must run after Content is assigned. Otherwise LazyCreateFields would see no Content
            // and call CreateFields again.
            UpdateFieldVisibility();
        }

        /// <summary>
        /// Allow us to support attaching the parent before setting up
        /// all of our properties. We should check this every time we
        /// access <see cref="Microsoft.Maui.Controls.TemplatedView.Content"/>.
        /// </summary>
        /// <returns><c>true</c> if we have a <see cref="Microsoft.Maui.Controls.ContentView.Content"/> control now; otherwise <c>false</c>.</returns>
        protected bool LazyCreateFields()
        {
            // Returns true once Content exists, whoever built it. Fields are only created here
            // when a parent is attached, so property setters never build the layout on their own.
            if ( Content != null )
            {
                return true;
            }

            if ( Parent == null )
            {
                return false;
            }

            CreateFields();

            return true;
        }

        /// <summary>
        /// Ensures the fields have been created and are ready to be
        /// interacted with.
        /// </summary>
        protected void EnsureFields()
        {
            // Unlike LazyCreateFields, this builds the fields even without a parent. Callers that
            // read or write values can then rely on every field being non-null.
            if ( Content != null )
            {
                return;
            }

            CreateFields();
        }

        /// <summary>
        /// Updates the fields to reflect the values of a person.
        /// </summary>
        /// <param name="person">The person whose values will be used.</param>
        public void SetFieldsFromPerson( Rock.Common.Mobile.MobilePerson person )
        {
            EnsureFields();

            // The first name box shows the nickname when there is one, falling back to the first
            // name. A null person clears every field instead of throwing.
            FirstNameField.Text = person?.NickName ?? person?.FirstName ?? string.Empty;
            LastNameField.Text = person?.LastName ?? string.Empty;
            EmailField.Text = person?.Email ?? string.Empty;
            MobilePhoneField.PhoneNumber = person?.MobilePhone ?? string.Empty;
            // Only the date part is kept, so any time of day on the birthdate never reaches the
            // picker.
            BirthDateField.SelectedDate = person?.BirthDate?.Date;
            // A null person clears the gender selection. Any other person selects the entry for
            // its gender, which may be Unknown.
            GenderField.SelectedValue = person != null
                ? person.Gender.ConvertToInt().ToString()
                : null;
        }

        /// <summary>
        /// Updates the person from the values of the control.
        /// </summary>
        /// <param name="person">The person.</param>
        /// <exception cref="ArgumentNullException">person</exception>
        public void UpdatePersonFromFields( Rock.Common.Mobile.MobilePerson person )
        {
            // Checked before EnsureFields, so a null person never causes the fields to be built.
            if ( person == null)
            {
                throw new ArgumentNullException( nameof( person ) );
            }

            EnsureFields();

            // One box feeds both names, so the first name and nickname always end up equal after a
            // write-back.
            person.FirstName = FirstNameField.Text;
            person.NickName = FirstNameField.Text;
            person.LastName = LastNameField.Text;

            // Hidden fields are never written back, so values the form never showed are kept on
            // the person. Optional and Required both write, even when the entry is empty.
            if ( EmailVisible != VisibilityTriState.Hidden )
            {
                person.Email = EmailField.Text;
            }

            if ( MobilePhoneVisible != VisibilityTriState.Hidden )
            {
                person.MobilePhone = MobilePhoneField.PhoneNumber;
            }

            if ( BirthDateVisible != VisibilityTriState.Hidden )
            {
                person.BirthDate = BirthDateField.SelectedDate;
            }

            if ( GenderVisible != VisibilityTriState.Hidden )
            {
                // A cleared picker yields no integer value, so the person is stored as Unknown
                // rather than left with its earlier gender.
                person.Gender = ( Gender ) ( GenderField.SelectedValueAsInt ?? Gender.Unknown.ConvertToInt() );
            }
        }

        /// <summary>
        /// Updates the field labels to reflect the current properties.
        /// </summary>
        protected virtual void UpdateFieldLabels()
        {
            // Setting labels before the control has a parent creates nothing. The labels are
            // applied later, when CreateFields runs from OnParentSet.
            if ( !LazyCreateFields() )
            {
                return;
            }

            // A blank or whitespace prefix adds nothing. Otherwise a single space is added, so a
            // prefix of Spouse gives labels such as Spouse First Name.
            var labelPrefix = LabelPrefix.IsNotNullOrWhiteSpace() ? LabelPrefix + " " : string.Empty;

            FirstNameField.Label = labelPrefix + "First Name";
            LastNameField.Label = labelPrefix + "Last Name";
            EmailField.Label = labelPrefix + "Email";
            MobilePhoneField.Label = labelPrefix + "Mobile Phone";
            BirthDateField.Label = labelPrefix + "Birthdate";
            GenderField.Label = labelPrefix + "Gender";
        }

        /// <summary>
        /// Updates the field visibility to reflect the current properties.
        /// </summary>
        protected virtual void UpdateFieldVisibility()
        {
            // Setting visibility before the control has a parent creates nothing. CreateFields
            // applies the current visibility once it runs, so values set early are not lost.
            if ( !LazyCreateFields() )
            {
                return;
            }

            FirstNameField.IsRequired = IsRequired;
            LastNameField.IsRequired = IsRequired;

            EmailField.IsVisible = EmailVisible != VisibilityTriState.Hidden;
            EmailField.IsRequired = EmailVisible == VisibilityTriState.Required;
            MobilePhoneField.IsVisible = MobilePhoneVisible != VisibilityTriState.Hidden;
            MobilePhoneField.IsRequired = MobilePhoneVisible == VisibilityTriState.Required;
            BirthDateField.IsVisible = BirthDateVisible != VisibilityTriState.Hidden;
            BirthDateField.IsRequired = BirthDateVisible == VisibilityTriState.Required;
            GenderField.IsVisible = GenderVisible != VisibilityTriState.Hidden;
            GenderField.IsRequired = GenderVisible == VisibilityTriState.Required;

            /*
                If the gender field is required, we need to make sure to exclude the unknown
                gender option.
            */
            if ( GenderField.IsRequired && GenderField.Items.Count == 3 )
            {
                // Only acts when the list holds exactly three items, so repeated visibility
                // updates never drop a second item. Relies on Unknown being at index 0, as added
                // in CreateFields and re-inserted below.
                GenderField.Items.RemoveAt( 0 );
            }
            else if ( !GenderField.IsRequired && GenderField.Items.Count == 2 )
            {
                // Puts Unknown back at index 0 once the gender field is no longer required. The
                // count check of two keeps it from being added twice when the setters fire again.
                GenderField.Items.Insert( 0, new Cms.PickerItem( Gender.Unknown.ConvertToString( true ), Gender.Unknown.ConvertToInt().ToString() ) );
            }
        }

        /// <summary>
        /// Gets the controls to validate any time this element is validated.
        /// </summary>
        /// <returns>An enumeration of <see cref="IRockValidation"/> objects that need to be validated.</returns>
        public virtual IEnumerable<IRockValidation> GetControlsToValidate()
        {
            // Builds the fields if needed, so the returned controls are never null even before the
            // control is parented.
            EnsureFields();

            // First and last name are always checked, whatever IsRequired says. Whether they may
            // be empty depends on the required flag set on each field.
            var controls = new List<IRockValidation>
            {
                FirstNameField,
                LastNameField
            };

            // Hidden fields are left out, so a field that was required but is now hidden cannot
            // block validation. This matches what UpdatePersonFromFields writes back.
            if ( EmailVisible != VisibilityTriState.Hidden )
            {
                controls.Add( EmailField );
            }

            if ( MobilePhoneVisible != VisibilityTriState.Hidden )
            {
                controls.Add( MobilePhoneField );
            }

            if ( BirthDateVisible != VisibilityTriState.Hidden )
            {
                controls.Add( BirthDateField );
            }

            if ( GenderVisible != VisibilityTriState.Hidden )
            {
                controls.Add( GenderField );
            }

            return controls;
        }

        #endregion
    }
}

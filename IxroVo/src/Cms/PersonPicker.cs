using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;
using FluentValidation.Results;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using IxroVo.Commands;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// A control that provides the ability to show a person search and then display
    /// the selected person.
    /// </summary>
    public class PersonPicker : View, IRockField, IRockValidation, IRockPlaceholderField
    {
        #region Bindable Properties

        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ), typeof( string ), typeof( TextBox ), string.Empty );

        /// <inheritdoc cref="IRockField.Label"/>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );

            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// The is required property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( TextBox ), false );

        /// <inheritdoc cref="IRockValidation.IsRequired"/>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );

            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// The selected person property.
        /// </summary>
        public static readonly BindableProperty SelectedPersonProperty =
            BindableProperty.Create( nameof( SelectedPerson ), typeof( PersonPicker.PersonSearchResult ), typeof( PersonPicker ), null );

        /// <summary>
        /// Gets or sets the person that has been selected by the user.
        /// </summary>
        public PersonPicker.PersonSearchResult SelectedPerson
        {
            get => ( PersonPicker.PersonSearchResult ) GetValue( SelectedPersonProperty );

            set
            {
                SetValue( SelectedPersonProperty, value );
                // SelectedPersonPrimaryAliasGuid has no bindable property of its own and is
                // computed from SelectedPerson, so bindings on it are only refreshed by this
                // explicit notification. It fires only when the CLR setter is used, so a value
                // assigned through SetValue or a binding on SelectedPersonProperty does not raise
                // it.
                OnPropertyChanged( nameof( SelectedPersonPrimaryAliasGuid ) );
            }
        }

        /// <summary>
        /// Gets the primary alias unique identifier.
        /// </summary>
        public Guid? SelectedPersonPrimaryAliasGuid
        {
            // Null when no person is selected. A selected person always yields a non-null value,
            // which is Guid.Empty if the alias was never set.
            get => SelectedPerson?.PrimaryAliasGuid;
        }

        /// <summary>
        /// The placeholder property.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create( nameof( Placeholder ), typeof( string ), typeof( PersonPicker ), "Select Individual" );

        /// <summary>
        /// Gets or sets the placeholder.
        /// </summary>
        /// <value>The placeholder.</value>
        public string Placeholder
        {
            get => ( string ) GetValue( PlaceholderProperty );

            set => SetValue( PlaceholderProperty, value );
        }

        /// <summary>
        /// The text color property.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create( nameof( TextColor ), typeof( Color ), typeof( PersonPicker ), null, defaultValueCreator: b => Color.FromArgb( "#67717a" ) );

        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        /// <value>The text color.</value>
        public Color TextColor
        {
            get => ( Color ) GetValue( TextColorProperty );

            set => SetValue( TextColorProperty, value );
        }

        /// <summary>
        /// The placeholder color property.
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create( nameof( PlaceholderColor ), typeof( Color ), typeof( PersonPicker ), null, defaultValueCreator: b => Color.FromArgb( "#9aa7b3" ) );

        /// <summary>
        /// Gets or sets the placeholder text color.
        /// </summary>
        /// <value>The placeholder text color.</value>
        public Color PlaceholderColor
        {
            get => ( Color ) GetValue( PlaceholderColorProperty );

            set => SetValue( PlaceholderColorProperty, value );
        }

        /// <summary>
        /// The unlabled property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( PersonPicker ), false );

        /// <summary>
        /// Gets or sets a value indicating whether unlabeled.
        /// </summary>
        /// <value><c>true</c> if unlabeled; otherwise, <c>false</c>.</value>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );

            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// The font family property.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create( nameof( FontFamily ), typeof( string ), typeof( IxroVo.UI.Views.TextItemsView ), string.Empty );

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        /// <value>The font family.</value>
        public string FontFamily
        {
            get => ( string ) GetValue( FontFamilyProperty );

            set => SetValue( FontFamilyProperty, value );
        }

        /// <summary>
        /// The font size property.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create( nameof( FontSize ), typeof( double ), typeof( PersonPicker ), 17.0 );

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        /// <value>The font size.</value>
        [TypeConverter( typeof( FontSizeConverter ) )]
        public double FontSize
        {
            get => ( double ) GetValue( FontSizeProperty );

            set => SetValue( FontSizeProperty, value );
        }

        /// <summary>
        /// The font attributes property.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create( nameof( FontAttributes ), typeof( FontAttributes ), typeof( IxroVo.UI.Views.TextItemsView ), FontAttributes.None );

        /// <summary>
        /// Gets or sets the font attributes.
        /// </summary>
        public FontAttributes FontAttributes
        {
            get => ( FontAttributes ) GetValue( FontAttributesProperty );

            set => SetValue( FontAttributesProperty, value );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the avatar content that represents the selected person.
        /// </summary>
        internal IView LeftItemContent { get; private set; }

        /// <summary>
        /// Gets the command to execute when the user wants to select a person.
        /// </summary>
        internal AsyncCommand PersonSelectedCommand { get; private set; }

        #endregion

        #region Events

        /// <inheritdoc/>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public ValidationResult Validate()
        {
            var results = GetValidator().Validate( this );

            // Listeners are notified of every result, valid or not, so they can clear an error
            // they showed earlier as well as display a new one.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        /// <inheritdoc/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var results = await GetValidator().ValidateAsync( this, cancellation );

            // The event is raised only after the asynchronous validation completes. If the token
            // is cancelled, the await throws and listeners are not notified.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        /// <summary>
        /// Gets the validator that represents the validation logic.
        /// </summary>
        /// <returns>A <see cref="InlineValidator{T}"/> object that can be used to validate.</returns>
        protected virtual InlineValidator<PersonPicker> GetValidator()
        {
            // A new validator is built on each call, so a change to IsRequired takes effect on the
            // next validation. Subclasses can override this method to add rules.
            var validator = new InlineValidator<PersonPicker>();

            validator.RuleFor( x => x.SelectedPerson )
                .NotNull()
                .When( x => IsRequired )
                .WithMessage( "Please select an individual." );

            return validator;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersonPicker"/> class.
        /// </summary>
        public PersonPicker()
        {
            ConfigureContent();
            // The command is created after the content is configured. The avatar binding does not
            // depend on the command, so the order only matters if that changes.
            PersonSelectedCommand = new AsyncCommand( ShowPersonSearchAsync );
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Configures the content that will be displayed.
        /// </summary>
        private void ConfigureContent()
        {
            LeftItemContent = GetAvatar();
        }

        /// <summary>
        /// Gets the avatar view bound to the selected person.
        /// </summary>
        /// <returns>A view that displays the avatar of the selected person.</returns>
        private IView GetAvatar()
        {
            var contentView = new ContentView();

            // The binding's source is this control, so the avatar is rebuilt whenever
            // SelectedPerson is replaced. Changing AvatarUrl on the existing PersonSearchResult
            // does not re-run the converter, because the path only watches SelectedPerson itself.
            contentView.SetBinding( ContentView.ContentProperty, new Binding( nameof( SelectedPerson ), mode: BindingMode.OneWay, converter: new CustomValueConverter<PersonPicker.PersonSearchResult, View>( result =>
            {
                // Shows the placeholder icon both when no person is selected and when the selected
                // person has a null, empty or whitespace avatar URL. The null-conditional yields
                // null for a missing result, and "!= false" treats that null the same as true, so
                // result is never null past this branch.
                if ( result?.AvatarUrl.IsNullOrWhiteSpace() != false )
                {
                    return new StyledBorder
                    {
                        Content = new Icon
                        {
                            IconClass = "fa fa-user",
                            FontSize = 12,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            IconFamily = Cms.IconFamily.FontAwesomeSolid
                        }.AddCssClass( "text-interface-medium" ),
                        CornerRadius = 12,
                        HeightRequest = 24,
                        WidthRequest = 24
                    }.AddCssClass( "no-avatar-icon bg-interface-soft" );
                }

                return new Avatar
                {
                    Source = result.AvatarUrl,
                    HeightRequest = 24,
                    HorizontalOptions = LayoutOptions.Start,
                    ShowStroke = false,
                    WidthRequest = 24
                };
            } ), source: this ) );

            // The content view is never added to this control's own visual tree, so it is parented
            // to the current application, which lets it resolve styles and the CSS classes added
            // by the converter. If no application exists yet, the parent is left null.
            contentView.Parent = Microsoft.Maui.Controls.Application.Current;

            return contentView;
        }

        /// <summary>
        /// Shows the person search.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task ShowPersonSearchAsync()
        {
            // A new search view is created on each open, so no earlier query or selection carries
            // over between searches.
            var searchView = new IxroVo.UI.Views.PersonSearchView( 250, true )
                .AddCssClass( "p-16" );

            // The sheet closes itself once a person is picked, which lets the await below complete
            // with a selection in place.
            searchView.AutoDismiss = true;

            await this.GetXamPage()
                .ShowCoverSheetAsync( searchView, new IxroVo.Cms.ShowCoverSheetParameters
                {
                    SheetTitle = "Select Person"
                }, waitUntilDismiss: true, pushUnsafely: true );

            // If the sheet is dismissed without a choice, the current selection is kept rather
            // than cleared, so this picker gives the user no way to unselect a person.
            if ( searchView.SelectedPerson != null )
            {
                // The result is copied into a new PersonSearchResult instead of keeping the search
                // view's object. The copy goes through the CLR setter, which refreshes the avatar
                // and raises the alias notification.
                SelectedPerson = new PersonSearchResult
                {
                    Guid = searchView.SelectedPerson.Guid,
                    PrimaryAliasGuid = searchView.SelectedPerson.PrimaryAliasGuid,
                    AvatarUrl = searchView.SelectedPerson.ImageUrl,
                    FullName = searchView.SelectedPerson.Name
                };
            }
        }

        /// <inheritdoc/>
        public void UpdatePlaceholder( string placeholder )
        {
            // The placeholder can be replaced here through IRockPlaceholderField, which overrides
            // the "Select Individual" default.
            Placeholder = placeholder;
        }

        #endregion

        /// <summary>
        /// A class to represent a person selected in the picker.
        /// </summary>
        public class PersonSearchResult : BindableObject
        {
            /// <summary>
            /// The unique identifier property.
            /// </summary>
            public static readonly BindableProperty GuidProperty =
                 BindableProperty.Create( nameof( Guid ), typeof( Guid ), typeof( PersonPicker.PersonSearchResult ), Guid.Empty );

            /// <summary>
            /// Gets or sets the unique identifier of the person.
            /// </summary>
            public Guid Guid
            {
                // Guid.Empty stands for "not set", since the property type is a non-nullable Guid.
                get => ( Guid ) GetValue( GuidProperty );

                set => SetValue( GuidProperty, value );
            }

            /// <summary>
            /// The primary alias unique identifier property.
            /// </summary>
            public static readonly BindableProperty PrimaryAliasGuidProperty =
                 BindableProperty.Create( nameof( PrimaryAliasGuid ), typeof( Guid ), typeof( PersonPicker.PersonSearchResult ), Guid.Empty );

            /// <summary>
            /// Gets or sets the primary alias unique identifier of the person.
            /// </summary>
            public Guid PrimaryAliasGuid
            {
                get => ( Guid ) GetValue( PrimaryAliasGuidProperty );

                set => SetValue( PrimaryAliasGuidProperty, value );
            }

            /// <summary>
            /// The avatar URL property.
            /// </summary>
            public static readonly BindableProperty AvatarUrlProperty =
                 BindableProperty.Create( nameof( AvatarUrl ), typeof( string ), typeof( PersonPicker.PersonSearchResult ), null );

            /// <summary>
            /// Gets or sets the avatar URL of the person.
            /// </summary>
            public string AvatarUrl
            {
                get => ( string ) GetValue( AvatarUrlProperty );

                set => SetValue( AvatarUrlProperty, value );
            }

            /// <summary>
            /// The full name property.
            /// </summary>
            public static readonly BindableProperty FullNameProperty =
                 BindableProperty.Create( nameof( FullName ), typeof( string ), typeof( PersonPicker.PersonSearchResult ), null );

            /// <summary>
            /// Gets or sets the full name of the person which includes nickname, last name and
            /// suffix.
            /// </summary>
            public string FullName
            {
                get => ( string ) GetValue( FullNameProperty );

                set => SetValue( FullNameProperty, value );
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="PersonSearchResult"/> class.
            /// </summary>
            public PersonSearchResult()
            {
            }
        }
    }
}

/*
 * A MAUI view for editing a note's text, its note type and optional alert and private flags. It
 * builds its controls once, the first time it gets a parent while it has no content. The public
 * properties hold the state and raise change notifications, and every control built in
 * SetupContent binds to them with this view as the source. Callers must therefore set
 * AllowedNoteTypes and any starting values before the view is attached. When no save button is
 * passed in, the view makes its own button, which raises SaveButtonPressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Core.Notes;
using IxroVo.Cms;
using IxroVo.Utilities;

using Picker = IxroVo.Cms.Picker;

namespace IxroVo.UI.Views.Notes
{
    internal class EditNoteView : ContentView
    {
        private string _text;
        private Guid? _noteTypeGuid;
        private bool _isAlert;
        private bool _isPrivate;
        private string _errorMessage;
        /// <summary>
        /// Starts true, so a button created by this view is enabled as soon as the editor holds
        /// text, unless a caller turns it off.
        /// </summary>
        private bool _isSaveEnabled = true;
        private Button _saveButton;
        private bool _showIsAlert;
        private bool _showIsPrivate;

        public event EventHandler SaveButtonPressed;

        /// <summary>
        /// Must be non-null before the view gets a parent or IsMentionEnabled is read, because the
        /// LINQ calls on it throw when it is null. An empty sequence is allowed and leaves
        /// NoteTypeGuid null.
        /// </summary>
        public IEnumerable<NoteType> AllowedNoteTypes { get; set; }
        
        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                // The equality guard skips notifications when the value is unchanged, so a binding
                // that writes back the same value does not raise another change.
                if ( _text != value )
                {
                    OnPropertyChanging( nameof( Text ) );
                    _text = value;
                    OnPropertyChanged( nameof( Text ) );
                }
            }
        }

        public Guid? NoteTypeGuid
        {
            get
            {
                return _noteTypeGuid;
            }

            set
            {
                if ( _noteTypeGuid != value )
                {
                    OnPropertyChanging( nameof( NoteTypeGuid ) );
                    _noteTypeGuid = value;
                    OnPropertyChanged( nameof( NoteTypeGuid ) );
                    // IsMentionEnabled is derived from the selected type, so it is announced here
                    // as well, and the editor's binding re-reads it whenever the type changes.
                    OnPropertyChanging( nameof( IsMentionEnabled ) );
                    OnPropertyChanged( nameof( IsMentionEnabled ) );
                }
            }
        }

        public bool IsAlert
        {
            get
            {
                return _isAlert;
            }

            set
            {
                if ( _isAlert != value )
                {
                    OnPropertyChanging( nameof( IsAlert ) );
                    _isAlert = value;
                    OnPropertyChanged( nameof( IsAlert ) );
                }
            }
        }

        public bool IsPrivate
        {
            get
            {
                return _isPrivate;
            }

            set
            {
                if ( _isPrivate != value )
                {
                    OnPropertyChanging( nameof( IsPrivate ) );
                    _isPrivate = value;
                    OnPropertyChanged( nameof( IsPrivate ) );
                }
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return _isSaveEnabled;
            }

            set
            {
                if ( _isSaveEnabled != value )
                {
                    OnPropertyChanging( nameof( IsSaveEnabled ) );
                    _isSaveEnabled = value;
                    OnPropertyChanged( nameof( IsSaveEnabled ) );
                }
            }
        }

        public bool IsMentionEnabled
        {
            get
            {
                // Looks up the selected type among the allowed ones. With types A (mentions on)
                // and B (mentions off), selecting B gives false, and a null or unmatched Guid also
                // gives false.
                return AllowedNoteTypes.FirstOrDefault( nt => nt.Guid == NoteTypeGuid )?.IsMentionEnabled ?? false;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                if ( _errorMessage != value )
                {
                    OnPropertyChanging( nameof( ErrorMessage ) );
                    _errorMessage = value;
                    OnPropertyChanged( nameof( ErrorMessage ) );
                }
            }
        }

        /// <summary>
        /// saveButton may be null, in which case SetupContent builds one. The two flags decide
        /// which switches appear in the layout.
        /// </summary>
        internal EditNoteView( Button saveButton, bool showIsAlert, bool showIsPrivate )
        {
            _showIsAlert = showIsAlert;
            _showIsPrivate = showIsPrivate;

            _saveButton = saveButton;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Checking Content means the layout is built only once, even if the view is later
            // moved to another parent.
            if ( Parent != null && Content == null )
            {
                SetupContent( _saveButton );
            }
        }

        private void SetupContent( Button saveButton )
        {
            // Index of the next grid row. Each control added below is paired with a new
            // RowDefinition and increments this, so rows and definitions stay in step.
            var rowPosition = 0;

            var container = new Grid()
                .AddCssClass( "note-edit-container gap-row-24", true );

            container.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );

            var fieldContainer = new FieldContainer { FieldLayout = FieldLayout.Individual };
            container.Add( fieldContainer, 0, rowPosition++ );

            var editor = new NoteEditor
            {
                Label = "Note",
                HeightRequest = 200
            };
            editor.SetBinding( Editor.TextProperty, new Binding( nameof( Text ), source: this ) );
            editor.SetBinding( NoteEditor.IsMentionEnabledProperty, new Binding( nameof( IsMentionEnabled ), source: this ) );

            fieldContainer.Fields.Add( editor );

            // Defaults the selection to the first allowed type. If the list is empty it stays
            // null, and IsMentionEnabled then reads false.
            if ( NoteTypeGuid == null )
            {
                NoteTypeGuid = AllowedNoteTypes.FirstOrDefault()?.Guid;
            }

            // The picker appears only when there is a real choice. With a single type, the default
            // set above is the only possible value.
            if ( AllowedNoteTypes.Count() > 1 )
            {
                var typePicker = new Picker { Label = "Note Type" };

                foreach ( var noteType in AllowedNoteTypes )
                {
                    typePicker.Items.Add( new PickerItem( noteType.Name, noteType.Guid.ToString() ) );
                }

                // The picker stores string values, so the converter turns the Guid into its string
                // form and parses it back with AsGuidOrNull on the way in.
                typePicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( NoteTypeGuid ), converter: new CustomValueConverter<Guid?, string>( g => g?.ToString(), s => s.AsGuidOrNull() ), source: this ) );

                fieldContainer.Fields.Add( typePicker );
            }

            var switchList = new StackLayout { Spacing = 0 }.AddCssClass( "switch-list", true );

            // The switch list gets a grid row only when at least one switch is shown. Otherwise it
            // is built but never placed.
            if ( _showIsAlert || _showIsPrivate )
            {
                container.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                container.Add( switchList, 0, rowPosition++ );
            }

            if ( _showIsAlert )
            {
                switchList.Add( GetSwitchItemView( "Alert", nameof( IsAlert ) ) );
            }

            // A divider is needed only to separate two switches.
            if ( _showIsAlert && _showIsPrivate )
            {
                switchList.Add( new Divider().AddCssClass( "note-option-divider my-8", true ) );
            }

            if ( _showIsPrivate )
            {
                switchList.Add( GetSwitchItemView( "Private", nameof( IsPrivate ) ) );
            }

            var errorNotificationBox = new NotificationBox
            {
                NotificationType = NotificationType.Error
            };
            errorNotificationBox.SetBinding( NotificationBox.TextProperty, new Binding( nameof( ErrorMessage ), source: this ) );
            container.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
            container.Add( errorNotificationBox, 0, rowPosition++ );

            // This branch runs only when no button was supplied, so all of the wiring below
            // applies just to a button the view creates itself.
            if ( saveButton == null )
            {
                // Pressing the button raises SaveButtonPressed with this view as the sender. The
                // command's canExecute also checks IsSaveEnabled.
                saveButton = new Button { Text = "Save", Command = new Command( p => SaveButtonPressed?.Invoke( this, EventArgs.Empty ), o => IsSaveEnabled ) }.AddCssClass( "btn btn-primary", true );

                // A default RowDefinition is star-sized, so this empty row takes up the spare
                // height and pushes the button to the bottom.
                container.RowDefinitions.Add( new RowDefinition() );
                container.Add( new ContentView(), 0, rowPosition++ );

                // Enabled only while IsSaveEnabled is true and the editor holds non-whitespace text. The text is read from
                // the editor itself rather than from this view, so the button tracks each edit
                // directly.
                saveButton.SetBinding( Button.IsEnabledProperty, new MultiBindable<bool>( values => values.All( a => a ), new Binding( nameof( Text ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: editor ), new Binding( nameof( IsSaveEnabled ), source: this ) ).Binding );

                container.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                container.Add( saveButton, 0, rowPosition++ );
            }

            Content = container;
        }

        private View GetSwitchItemView( string switchItemName, string propertyName )
        {
            var itemLayout = new StackLayout { Spacing = 0 }.AddCssClass( "switch-list-item", true );
            var optionLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "option-layout", true );

            var switchLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = switchItemName
            }.AddCssClass( "option-label body bold text-interface-strong", true );

            // The name is prefixed with @ because switch is a C# keyword.
            var @switch = new Switch
            {
                HorizontalOptions = LayoutOptions.End
            };
            // Two-way, so toggling the switch writes back to IsAlert or IsPrivate, chosen by
            // propertyName.
            @switch.SetBinding( Switch.IsToggledProperty, new Binding( propertyName, BindingMode.TwoWay, source: this ) );

            optionLayout.Children.Add( switchLabel );
            optionLayout.Children.Add( @switch );

            itemLayout.Children.Add( optionLayout );

            return itemLayout;
        }
    }
}

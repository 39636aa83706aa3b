using AlohaKit.Animations;
using CommunityToolkit.Maui.Markup;
using FluentValidation;
using Rock.Common.Mobile.Blocks.Core.QuickNote;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using System.ComponentModel;

namespace IxroVo.Blocks.Core;

[BlockTypeGuid("B7E187C8-6F74-4FBD-8853-5BAC48F5822C")]
public class QuickNote : BlockBase<Configuration, ViewModels.BlockViewModel<Configuration>>
{
    #region Private Fields

    /// <summary>
    /// The view model that will be bound to the content area.
    /// </summary>
    private InternalViewModel _viewModel;

    #endregion

    #region Constructors

    public QuickNote()
    {
        _viewModel = new InternalViewModel();
    }

    #endregion

    #region Methods

    /// <inheritdoc/>
    protected override Task OnLoadAsync()
    {
        ConfigureContent();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Configures the content.
    /// </summary>
    private void ConfigureContent()
    {
        var quickNoteField = new QuickNoteField()
        {
            Label = "Quick Note",

            SaveCommand = new Commands.AsyncCommand(SaveNoteAsync)
        };

        // The binding is OneWayToSource, so the view model only receives what is typed. Setting
        // NoteText in code would never reach the field.
        quickNoteField.SetBinding( QuickNoteField.TextProperty, new Binding( nameof( InternalViewModel.NoteText ), source: _viewModel, mode: BindingMode.OneWayToSource ) );

        Content = new StyledBorder
        {
            Content = quickNoteField
        }.AddCssClass( "border border-interface-soft bg-interface-softest rounded p-12" );
    }

    /// <summary>
    /// Sends the current note text to the server action "SaveNote" under the "options" key. The
    /// field disables editing and does not clear the text until this task completes.
    /// </summary>
    private async Task SaveNoteAsync()
    {
        var parameters = new Dictionary<string, object>
        {
            ["options"] = new AddQuickNoteRequestBag
            {
                NoteText = _viewModel.NoteText
            }
        };

        await InvokeBlockActionAsync( "SaveNote", parameters );
    }

    #endregion

    /// <summary>
    /// A note editor with a round status icon beside it. The icon reflects State only; the actual
    /// send happens through SaveCommand.
    /// </summary>
    internal class QuickNoteField : ContentView, IRockField, IRockValidation
    {
        #region Enums

        /// <summary>
        /// These are display states only. None shows no icon, ReadyToSend shows a tappable send
        /// button, Sending shows a spinner, and Sent shows a check mark.
        /// </summary>
        internal enum QuickNoteState
        {
            None,
            ReadyToSend,
            Sending,
            Sent
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create( nameof( State ), typeof( QuickNoteState ), typeof( QuickNoteField ), QuickNoteState.None, BindingMode.OneWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create( nameof( Text ), typeof( string ), typeof( QuickNoteField ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ), typeof( string ), typeof( QuickNoteField ), string.Empty, BindingMode.OneWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( QuickNoteField ), false, BindingMode.OneWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( QuickNoteField ), false, BindingMode.OneWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty ValidationExpressionProperty =
            BindableProperty.Create( nameof( ValidationExpression ), typeof( string ), typeof( TextEditor ), string.Empty, BindingMode.OneWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty ValidationExpressionMessageProperty =
            BindableProperty.Create( nameof( ValidationExpressionMessage ), typeof( string ), typeof( TextEditor ), "is not valid.", BindingMode.OneWay );

        /// <summary>
        /// The value used for the BindableProperty system so XAML can
        /// create a binding. This is for advanced use cases.
        /// </summary>
        public static readonly BindableProperty IsTextEditEnabledProperty =
            BindableProperty.Create( nameof( IsTextEditEnabled ), typeof( bool ), typeof( QuickNoteField ), true, BindingMode.OneWay );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating the current visual state of the
        /// quick note field. This does not actually change anything and serves
        /// only to reflect to the user what we are doing.
        /// </summary>
        /// <value>
        /// The quick note field state.
        /// </value>
        public QuickNoteState State
        {
            get => ( QuickNoteState ) GetValue( StateProperty );
            set => SetValue( StateProperty, value );
        }

        /// <inheritdoc cref="IRockField.Text"/>
        public string Text
        {
            get => ( string ) GetValue( TextProperty );
            set => SetValue( TextProperty, value );
        }

        /// <inheritdoc cref="IRockField.Label"/>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <inheritdoc cref="IRockField.IsRequired"/>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <inheritdoc cref="IRockField.Unlabeled"/>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <inheritdoc cref="IRockField.ValidationExpression"/>
        public string ValidationExpression
        {
            get => ( string ) GetValue( ValidationExpressionProperty );
            set => SetValue( ValidationExpressionProperty, value );
        }

        /// <inheritdoc cref="IRockField.ValidationExpressionMessage"/>
        public string ValidationExpressionMessage
        {
            get => ( string ) GetValue( ValidationExpressionMessageProperty );
            set => SetValue( ValidationExpressionMessageProperty, value );
        }

        /// <summary>
        /// Gets the save command that will be executed when the user wants
        /// to submit the note.
        /// </summary>
        public Commands.AsyncCommand SaveCommand { get; init; }

        /// <summary>
        /// Gets or sets a value indicating if the text edit should be enabled. This does
        /// not impact the validation result, just the ability to change the text value.
        /// </summary>
        public bool IsTextEditEnabled
        {
            get => ( bool ) GetValue( IsTextEditEnabledProperty );
            set => SetValue( IsTextEditEnabledProperty, value );
        }

        #endregion

        #region Constructors

        public QuickNoteField()
        {
            ConfigureContent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Configures the content of the view.
        /// </summary>
        private void ConfigureContent()
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                [
                    new ColumnDefinition(),
                    new ColumnDefinition( GridLength.Auto ),
                ],
                VerticalOptions = LayoutOptions.Center
            };

            var noteField = new TextEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                MaximumHeightRequest = 128,
                MinimumHeightRequest = 24,
                Placeholder = "Add a quick note...",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            noteField.TextChanged += NoteField_TextChanged;
            noteField.SetBinding( TextEditor.TextProperty, new Binding( nameof( Text ), source: this ) );
            noteField.SetBinding( IsEnabledProperty, new Binding( nameof( IsTextEditEnabled ), source: this ) );

            grid.Add( noteField );

            // The icon sits in the auto-sized second column, anchored to the bottom right, so it
            // stays next to the last line as the editor grows.
            var sideGrid = new ContentView().Column( 1 ).End().Bottom();
            // The side view's content is rebuilt from State through GetViewFromState every time
            // State changes.
            sideGrid.SetBinding( ContentProperty, new Binding( nameof( State ), BindingMode.Default, source: this, converter: new Utilities.CustomValueConverter<QuickNoteState, IView>( GetViewFromState ) ) );

            grid.Add( sideGrid );

            Content = grid;
        }

        private void NoteField_TextChanged( object sender, TextChangedEventArgs e )
        {
            // Clearing the text while in Sent keeps the check mark visible, so the user still sees
            // confirmation after ExecuteSaveCommand empties the field. Any other state with empty
            // text goes back to None, which shows no icon.
            if ( e.NewTextValue.Length == 0 && State != QuickNoteState.Sent )
            {
                State = QuickNoteState.None;
                return;
            }

            if ( e.NewTextValue.Length > 0 )
            {
                // Typing only moves the icon to ReadyToSend from None or Sent. While Sending, new
                // text leaves the spinner in place, though editing is also disabled during that
                // time.
                if ( State == QuickNoteState.None || State == QuickNoteState.Sent )
                {
                    State = QuickNoteState.ReadyToSend;
                }
            }
        }

        private void ExecuteSaveCommand()
        {
            // Editing is disabled before the state changes, so the note cannot change while the
            // request that reads it is in flight.
            IsTextEditEnabled = false;
            State = QuickNoteState.Sending;

            // The save runs off the calling thread and is not awaited. State, IsTextEditEnabled
            // and Text are then set through the dispatcher once the save completes.
            _ = Task.Run( async () =>
            {
                await SaveCommand.ExecuteAsync();

                // Sent is set before Text is cleared. The TextChanged handler then sees empty text
                // while in Sent and leaves the check mark in place. Reversing these two lines
                // would drop the icon to None.
                Dispatcher.Dispatch( () =>
                {
                    State = QuickNoteState.Sent;
                    IsTextEditEnabled = true;
                    Text = string.Empty;
                } );
            } );
        }

        #endregion

        #region UI Components

        private IView GetReadyToSendView()
        {
            var frame = new Frame
            {
                Content = new Icon
                {
                    IconClass = "arrow-up",
                    IconFamily = IconFamily.FontAwesomeSolid,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "text-interface-softest" ),
                HeightRequest = 24,
                WidthRequest = 24,
                CornerRadius = 12,
                Padding = 0,
                HasShadow = false
            };

            // Only the ready-to-send view is tappable. The Sending and Sent views have no gesture,
            // so a second send cannot start from the icon while a save is in progress.
            return frame
                .TapGesture( ExecuteSaveCommand )
                .AddCssClass( "bg-info-strong" );
        }

        private IView GetSendingView()
        {
            var sendingViewContent = new Frame
            {
                Content = new Icon
                {
                    IconClass = "sync",
                    IconFamily = IconFamily.FontAwesomeSolid,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "text-interface-softest" ),
                HeightRequest = 24,
                WidthRequest = 24,
                CornerRadius = 12,
                Padding = 0,
                HasShadow = false
            }.AddCssClass( "bg-interface-medium" );

            // The rotation is started through the dispatcher after a short delay, not directly. At
            // this point the frame has only been built and has not yet been placed as the side
            // view's content by the binding converter.
            Dispatcher.Dispatch( async () =>
            {
                await Task.Delay( 10 );
                await sendingViewContent.Animate( new IxroVo.Cms.RotateToAnimation
                {
                    Rotation = 360,
                    RepeatForever = true,
                    Duration = "3000"
                } );
            } );

            return sendingViewContent;
        }

        private IView GetSentView()
        {
            var frame = new Frame
            {
                Content = new Icon
                {
                    IconClass = "check",
                    IconFamily = IconFamily.FontAwesomeSolid,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "text-interface-softest" ),
                HeightRequest = 24,
                WidthRequest = 24,
                CornerRadius = 12,
                Padding = 0,
                HasShadow = false
            };

            return frame
                .AddCssClass( "bg-success-strong" );
        }

        /// <summary>
        /// This is the converter for the side view. None maps to null, so no icon is shown. A new
        /// view is built on every state change, which is why each view carries its own tap gesture
        /// or animation.
        /// </summary>
        private IView GetViewFromState( QuickNoteState state )
        {
            return state switch
            {
                QuickNoteState.ReadyToSend => GetReadyToSendView(),
                QuickNoteState.Sending => GetSendingView(),
                QuickNoteState.Sent => GetSentView(),
                _ => null
            };
        }

        #endregion

        #region Validation

        /// <summary>
        /// Event handler for when the validation is updated.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates the Rock field. This calls <see cref="GetValidator"/>
        /// and validates the field against the rules in that object. If
        /// required, you should override <see cref="GetValidator"/> and
        /// add your own validation logic.
        /// </summary>
        /// <returns>A validation result.</returns>
        public FluentValidation.Results.ValidationResult Validate()
        {
            // A new validator is built on every call, so the current IsRequired,
            // ValidationExpression and Label always apply.
            var result = GetValidator()
                .Validate( this );

            // Listeners are notified on every validation, whether it passes or fails.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Validates the Rock field. This calls <see cref="GetValidator"/>
        /// and validates the field against the rules in that object. If
        /// required, you should override <see cref="GetValidator"/> and
        /// add your own validation logic.
        /// </summary>
        /// <returns>A validation result.</returns>
        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var result = await GetValidator()
                .ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <returns>A validator instance.</returns>
        protected virtual FluentValidation.InlineValidator<QuickNoteField> GetValidator()
        {
            var validator = new FluentValidation.InlineValidator<QuickNoteField>();

            // Required
            validator.RuleFor( tb => tb.Text )
                .NotEmpty()
                .When( tb => tb.IsRequired )
                .WithMessage( Label + " is required." );

            // ValidationExpression
            validator.When( tb =>
            {
                // The pattern check only runs on non-empty text. An empty note is left to the
                // Required rule, and passes when IsRequired is false.
                return !string.IsNullOrEmpty( tb.Text );
            }, () =>
            {
                validator.RuleFor( tb => tb.Text )
                    .Matches( ValidationExpression )
                    .When( tb => !string.IsNullOrWhiteSpace( tb.ValidationExpression ) )
                    .WithMessage( Label + " " + ValidationExpressionMessage );
            } );

            return validator;
        }

        #endregion
    }

    internal class InternalViewModel : ViewModelBindableObject
    {
        #region Properties

        public string NoteText
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        #endregion
    }

    public class AddQuickNoteRequestBag
    {
        public string NoteText { get; set; }
    }
}

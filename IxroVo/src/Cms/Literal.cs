using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using FluentValidation.Results;

using Humanizer;

using Microsoft.Maui.Controls;

using Rock;
using IxroVo;
using IxroVo.Cms;
using IxroVo.UI;

namespace IxroVo.Cms
{
    /// <summary>
    /// A UI Component to display a formatted chunk of text.
    /// </summary>
    public class Literal : Label, IRockField, IRockValidation, IFieldCustomLayout, IRockPlaceholderField
    {
        #region Bindable Properties

        /// <summary>
        /// The label property
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ),
                typeof( string ),
                typeof( Literal ),
                string.Empty,
                BindingMode.TwoWay );

        /// <summary>
        /// The is required property
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ),
                typeof( bool ),
                typeof( Literal ),
                false,
                BindingMode.TwoWay );

        /// <summary>
        /// The unlabeled property
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ),
                typeof( bool ),
                typeof( Literal ),
                false,
                BindingMode.TwoWay );

        #endregion

        #region Fields

        /// <summary>
        /// The placeholder text to display in this literal
        /// </summary>
        private string _placeholderText;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [unlabeled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [unlabeled]; otherwise, <c>false</c>.
        /// </value>
        public bool Unlabeled
        {
            get
            {
                return ( bool ) GetValue( UnlabeledProperty );
            }

            set
            {
                SetValue( UnlabeledProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label
        {
            get
            {
                return ( string ) GetValue( LabelProperty );
            }
            
            set
            {
                SetValue( LabelProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequired
        {
            get
            {
                return ( bool ) GetValue( IsRequiredProperty );
            }

            set
            {
                SetValue( IsRequiredProperty, value );
            }
        }

        /// <summary>
        /// Gets a value indicating whether this field needs an individual layout to be rendered correctly
        /// </summary>
        /// <value>
        /// <c>true</c> if this field needs it's own layout; otherwise, <c>false</c>.
        /// </value>
        public bool IsIndividualLayoutRequired => false;

        /// <summary>
        /// Gets a value indicating whether this field should be rendered directly inside a Grid, without any sort of containing Layout.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is bare field; otherwise, <c>false</c>.
        /// </value>
        public bool IsBareField => true;

        /// <summary>
        /// The layout options of the field in a grouped layout
        /// </summary>
        /// <value>
        /// The layout options
        /// </value>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.End;

        /// <summary>
        /// The layout options of the field in an individual layout
        /// </summary>
        /// <value>
        /// The layout options
        /// </value>
        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Start;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Literal"/> class.
        /// </summary>
        public Literal()
        {
            // Starts in the strong style used for real content. The first Text or placeholder
            // update switches it as needed.
            this.AddCssClass( "text-interface-strong body" );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invokes the <see cref="E:PropertyChanged" /> event, specifying the name of the property that has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            // Only Text changes matter here. The placeholder check runs before listeners are
            // notified, so they see the style already matched to the text.
            if ( propertyName == nameof( Text ) )
            {
                UpdatePlaceholderText();
            }

            base.OnPropertyChanged( propertyName );
        }

        /// <summary>
        /// Updates the placeholder text.
        /// </summary>
        private void UpdatePlaceholderText()
        {
            // When the text is updated, see if we should display the placeholder or keep the text
            if ( Text.IsNotNullOrWhiteSpace() && Text != _placeholderText )
            {
                // Real content uses the strong style, and removing the medium class first keeps
                // the two styles from applying together.
                this.RemoveCssClass( "text-interface-medium" );

                this.AddCssClass( "text-interface-strong" );
            }
            else
            {
                // Empty or whitespace-only text, or text identical to the placeholder, is shown as
                // the placeholder. Assigning Text re-enters OnPropertyChanged, and the nested pass
                // lands here again and assigns the same value. A bindable property does not report
                // an unchanged value, so the recursion stops after one level.
                Text = _placeholderText;

                // Placeholder state switches to the lighter medium style. With no placeholder set,
                // Text becomes null and only the style changes.
                this.RemoveCssClass( "text-interface-strong" );

                this.AddCssClass( "text-interface-medium" );
            }
        }

        /// <summary>
        /// Occurs when [validation updated].
        /// </summary>
        public event System.EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this field's data.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> that describes the outcome of the validation.</returns>
        public ValidationResult Validate()
        {
            var result = new ValidationResult();

            // An empty ValidationResult has no errors, so this field always reports as valid. The
            // event still fires so listeners can refresh their state after each validation pass.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Same outcome as Validate, returned as an already completed task. Nothing here awaits or
        /// checks the cancellation token.
        /// </summary>
        public Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
        {
            var result = new ValidationResult();

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return Task.FromResult( result );
        }

        /// <summary>
        /// Updates the placeholder to be used when there is no text set
        /// </summary>
        /// <param name="placeholder">The placeholder.</param>
        public void UpdatePlaceholder( string placeholder )
        {
            // Re-runs the check at once, so an empty literal shows the new placeholder without
            // waiting for a Text change.
            _placeholderText = placeholder;

            UpdatePlaceholderText();
        }

        #endregion
    }
}

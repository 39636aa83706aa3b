/*
 * A form field that holds a nullable yes/no value in IsChecked and shows it as a native check box,
 * a switch, or a three-entry picker, depending on EditStyle. The inner control is built by
 * SetupView once the view gets a parent. It is rebuilt whenever a layout-affecting property
 * changes after that. Each inner control is bound to IsChecked through a converter, and its change
 * event runs the optional Command through OnIsCheckedChanged. Validation checks that IsChecked is
 * non-null when IsRequired is set, and both validate methods raise ValidationUpdated with the
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using FluentValidation;
using FluentValidation.Results;

using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// The field implements the form interfaces so a surrounding form can lay it out, validate it
    /// and listen for validation updates.
    /// </summary>
    public class CheckBox : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        #region Bindable Properties

        /// <summary>
        /// The label text is also placed into the required-field validation message.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label),
            typeof(string), typeof(CheckBox), string.Empty, defaultBindingMode: BindingMode.OneWay );

        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create(nameof(IsRequired),
            typeof(bool), typeof(CheckBox), default(bool), defaultBindingMode: BindingMode.OneWay  );

        /// <summary>
        /// Changing the style after the view is attached swaps the inner control through
        /// ResetViewLayout.
        /// </summary>
        public static readonly BindableProperty EditStyleProperty = BindableProperty.Create(nameof(EditStyle),
            typeof(CheckBoxStyle), typeof(CheckBox), CheckBoxStyle.CheckBox, defaultBindingMode: BindingMode.OneWay, propertyChanged: ResetViewLayout );

        /// <summary>
        /// Applied as the check box Color or the switch OnColor; the picker style does not read it.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color),
            typeof(Color), typeof(CheckBox), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: ResetViewLayout );

        /// <summary>
        /// Nullable and two-way. Null means no answer has been given, which is the case the
        /// required rule rejects.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked),
            typeof(bool?), typeof(CheckBox), false, defaultBindingMode: BindingMode.TwoWay  );

        /// <summary>
        /// Read only by the picker style; when null, the picker shows "Yes".
        /// </summary>
        public static readonly BindableProperty YesTextProperty = BindableProperty.Create(nameof(YesText),
            typeof(string), typeof(CheckBox), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: ResetViewLayout );

        /// <summary>
        /// Read only by the picker style; when null, the picker shows "No".
        /// </summary>
        public static readonly BindableProperty NoTextProperty = BindableProperty.Create(nameof(NoText),
            typeof(string), typeof(CheckBox), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: ResetViewLayout );

        /// <summary>
        /// Run after the inner control reports a change, if it can execute with CommandParameter.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(CheckBox), null, defaultBindingMode: BindingMode.OneWay );

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter),
            typeof(object), typeof(CheckBox), null, defaultBindingMode: BindingMode.OneWay );

        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create(nameof(Unlabeled),
            typeof(bool), typeof(CheckBox), default(bool), defaultBindingMode: BindingMode.OneWay, propertyChanged: ResetViewLayout );

        /// <summary>
        /// Property changes made before the view has a parent are skipped here, because OnParentSet
        /// does the first build. After that, every change rebuilds the inner control with the new
        /// settings.
        /// </summary>
        private static void ResetViewLayout( BindableObject bindable, object oldValue, object newValue )
        {
            var view = bindable as CheckBox;

            if ( view.Parent != null )
            {
                view.SetupView();
            }
        }

        #endregion

        #region Properties
        public bool Unlabeled
        {
            get { return ( bool ) GetValue( UnlabeledProperty ); }
            set { SetValue( UnlabeledProperty, value ); }
        }

        public string Label
        {
            get { return ( string ) GetValue( LabelProperty ); }
            set { SetValue( LabelProperty, value ); }
        }

        public bool IsRequired
        {
            get { return ( bool ) GetValue( IsRequiredProperty ); }
            set { SetValue( IsRequiredProperty, value ); }
        }

        public CheckBoxStyle EditStyle
        {
            get { return ( CheckBoxStyle ) GetValue( EditStyleProperty ); }
            set { SetValue( EditStyleProperty, value ); }
        }

        public Color Color
        {
            get { return ( Color ) GetValue( ColorProperty ); }
            set { SetValue( ColorProperty, value ); }
        }

        public bool? IsChecked
        {
            get { return ( bool? ) GetValue( IsCheckedProperty ); }
            set { SetValue( IsCheckedProperty, value ); }
        }

        public string YesText
        {
            get { return ( string ) GetValue( YesTextProperty ); }
            set { SetValue( YesTextProperty, value ); }
        }

        public string NoText
        {
            get { return ( string ) GetValue( NoTextProperty ); }
            set { SetValue( NoTextProperty, value ); }
        }

        public ICommand Command
        {
            get { return ( ICommand ) GetValue( CommandProperty ); }
            set { SetValue( CommandProperty, value ); }
        }

        public object CommandParameter
        {
            get { return GetValue( CommandParameterProperty ); }
            set { SetValue( CommandParameterProperty, value ); }
        }

        #endregion

        #region IRockField

        public bool IsIndividualLayoutRequired => false;

        /// <summary>
        /// The picker style is not bare, so only that style is laid out by the form like other
        /// full-width fields.
        /// </summary>
        public bool IsBareField => EditStyle == CheckBoxStyle.CheckBox || EditStyle == CheckBoxStyle.Switch;

        public LayoutOptions GroupedLayoutOptions => LayoutOptions.End;

        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Start;

        #endregion

        #region Base Method Overrides

        /// <summary>
        /// Attaching the view builds the inner control. Moving it to a new parent builds a fresh
        /// one and replaces Content.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( Parent != null )
            {
                SetupView();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call creates a new inner control, binds it and wires its change event, then
        /// replaces Content. Settings such as Color and the yes/no texts are read at this point,
        /// which is why changes to them go through ResetViewLayout.
        /// </summary>
        protected void SetupView()
        {
            switch ( EditStyle )
            {
                case CheckBoxStyle.CheckBox:
                    {
                        var checkbox = new Microsoft.Maui.Controls.CheckBox
                        {
                            Color = Color
                        };

                        Content = checkbox;

                        // Null in IsChecked shows as unchecked. Writing back only ever produces
                        // true or false, so this style cannot set IsChecked to null.
                        checkbox.SetBinding( Microsoft.Maui.Controls.CheckBox.IsCheckedProperty, new Binding( "IsChecked",
                            converter: new CustomValueConverter<bool?, bool>( a => a.GetValueOrDefault(), b => b ),
                            source: this ) );

                        // CheckedChanged fires on any change to the inner value, including one
                        // pushed in through the binding. So Command can also run when IsChecked is
                        // set in code, not only when the user taps.
                        checkbox.CheckedChanged += ( s, e ) =>
                        {
                            OnIsCheckedChanged();
                        };

                        break;
                    }

                case CheckBoxStyle.Switch:
                    {
                        var switchEntry = new Microsoft.Maui.Controls.Switch
                        {
                            OnColor = Color
                        };

                        Content = switchEntry;

                        // Same mapping as the check box: null shows as off, and toggling writes
                        // true or false.
                        switchEntry.SetBinding( Microsoft.Maui.Controls.Switch.IsToggledProperty, new Binding( "IsChecked",
                            converter: new CustomValueConverter<bool?, bool>( a => a.GetValueOrDefault(), b => b ),
                            source: this ) );

                        switchEntry.Toggled += ( s, e ) =>
                        {
                            OnIsCheckedChanged();
                        };

                        break;
                    }

                // The picker lists a blank first entry, then the no entry, then the yes entry.
                // Their values "False" and "True" match a bool's text form, so IsChecked true
                // selects the third entry.
                case CheckBoxStyle.DropDown:
                    {
                        var picker = new Picker
                        {
                        };

                        picker.Items.Add( new PickerItem() );
                        picker.Items.Add( new PickerItem( NoText ?? "No", "False" ) );
                        picker.Items.Add( new PickerItem( YesText ?? "Yes", "True" ) );

                        Content = picker;

                        // The picker's selected value is text, so the converter turns IsChecked
                        // into a string and turns the selected string back into a nullable bool.
                        picker.SetBinding( Picker.SelectedValueProperty, new Binding( "IsChecked",
                            converter: new CustomValueConverter<bool?, string>( a => a.ToStringSafe(), b => b.AsBooleanOrNull() ),
                            source: this ) );

                        // Runs on every selection change, including selecting the blank entry.
                        picker.SelectedIndexChanged += ( s, e ) =>
                        {
                            OnIsCheckedChanged();
                        };

                        break;
                    }
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns the FluentValidation validator that should be used by default for
        /// inputs using this control.
        /// </summary>
        protected virtual InlineValidator<CheckBox> GetValidator()
        {
            // A new validator is built on each call, so the message uses the Label current at
            // validation time.
            var validator = new InlineValidator<CheckBox>();

            // The rule applies only when IsRequired is set. An unchecked box or switch holds
            // false, not null, so it passes; only a null IsChecked fails.
            validator.RuleFor( tb => tb.IsChecked )
                .NotNull()
                .When( tb => tb.IsRequired )
                .WithMessage( $"{Label} is required." );

            return validator;
        }

        /// <summary>
        /// Called when the IsChecked property has changed values.
        /// </summary>
        protected virtual void OnIsCheckedChanged()
        {
            // CanExecute is checked first, so a command that is disabled for this parameter is
            // silently skipped.
            if ( Command != null && Command.CanExecute( CommandParameter ) )
            {
                Command.Execute( CommandParameter );
            }
        }

        /// <summary>
        /// Perform validation asynchronously against this control.
        /// </summary>
        /// <param name="cancellation">A cancellation token that can be used to abort validation.</param>
        /// <returns>A task that indicates when validation is completed.</returns>
        public async Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
        {
            // The cancellation token is passed to FluentValidation's async validation.
            var validation = await GetValidator().ValidateAsync( this, cancellation );

            // Raised after every validation, whether it passed or failed, so listeners can clear
            // old errors as well as show new ones.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, validation ) );

            return validation;
        }

        /// <summary>
        /// Perform validation synchronously against this control.
        /// </summary>
        /// <returns>Information about the validation result.</returns>
        public ValidationResult Validate()
        {
            // Same flow as ValidateAsync but blocking: it validates, notifies listeners, and
            // returns the result.
            var validation = GetValidator().Validate( this );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, validation ) );

            return validation;
        }

        /// <summary>
        /// Event that is triggered whenever validation occurs so that consumers
        /// can update any UI related to it.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        #endregion
    }
}

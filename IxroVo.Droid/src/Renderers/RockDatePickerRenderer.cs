/*
 * Shows a Cms.DatePicker on Android as a read-only EditText whose text is either the chosen date
 * or a placeholder, with an arrow image as its background. Tapping or focusing the field builds a
 * fresh DatePickerDialog from the element's Date. The dialog's callbacks write the picked date
 * back to the element and clear focus, and its Clear button empties SelectedDate. Property changes
 * send date, format and placeholder updates to the text, and font or color updates to the helper
 * methods. Dispose unhooks the handlers and closes any dialog still held.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Font = Xamarin.Forms.Font;

namespace IxroVo.Droid.Renderers
{
    using AView = Android.Views.View;

    public class RockDatePickerRenderer : ViewRenderer<Cms.DatePicker, EditText>
    {
        #region Fields

        /// <summary>
        /// The dialog is rebuilt on every show, and the date-set and Done callbacks set it to null,
        /// so Dispose only closes a dialog that is still referenced.
        /// </summary>
        DatePickerDialog _dialog;
        /// <summary>
        /// These are the EditText's original colors, captured once in OnElementChanged so that a
        /// default TextColor can restore them later.
        /// </summary>
        ColorStateList _defaultTextColors;
        /// <summary>
        /// There are two state sets, enabled and disabled (the negated attribute), and each is
        /// paired by index with an entry in the colors array built in UpdateTextColor.
        /// </summary>
        static readonly int[][] s_colorStates = new[] { new[] { Android.Resource.Attribute.StateEnabled }, new[] { -Android.Resource.Attribute.StateEnabled } };

        #endregion

        #region Constructors

        public RockDatePickerRenderer(Context context) : base(context)
        {
        }

        #endregion

        #region Overrides

        protected override void OnElementChanged(ElementChangedEventArgs<Cms.DatePicker> e)
        {
            base.OnElementChanged(e);

            // A new EditText is created on every element change, but the setup below runs only
            // when a new element is attached.
            SetNativeControl(new EditText(Context));

            if (Control != null && e.NewElement != null)
            {
                _defaultTextColors = Control.TextColors;

                Control.Background = GetArrowDrawable();
                Control.Click += OnPickerClick;
                // With no SelectedDate the placeholder is shown instead of Date, so a date that
                // was never chosen reads as empty even though Date always holds a value.
                Control.Text = !Element.SelectedDate.HasValue ? Element.Placeholder : Element.Date.ToString(Element.Format);

                // Without a key listener the keyboard cannot edit the text, so the dialog is the
                // only way to change it.
                Control.KeyListener = null;
                // Focus also opens the dialog, so reaching the field by focus navigation shows the
                // picker, not only a tap.
                Control.FocusChange += OnPickerFocusChange;

                Control.Enabled = Element.IsEnabled;
                Control.SetPadding(0, 0, 0, 0);

                UpdateFont();
                UpdateTextColor();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These four properties only refresh the text, and they return without calling the
            // base handler.
            if (e.PropertyName == Cms.DatePicker.SelectedDateProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.DatePicker.DateProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.DatePicker.FormatProperty.PropertyName
                || e.PropertyName == Cms.DatePicker.PlaceholderProperty.PropertyName)
            {
                Control.Text = Element.SelectedDate.HasValue?  Element.SelectedDate.Value.ToString(Element.Format) : Element.Placeholder;
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);

                // Property names are compared as raw strings, and any other property is handled
                // only by the base class.
                if (e.PropertyName == "FontAttributes" || e.PropertyName == "FontFamily" || e.PropertyName == "FontSize")
                    UpdateFont();
                else if (e.PropertyName == "TextColor")
                {
                    UpdateTextColor();
                    // The arrow bitmap is drawn in the text color, so it is rebuilt whenever the
                    // color changes.
                    Control.Background = GetArrowDrawable();
                }

            }
        }

        void OnPickerFocusChange(object sender, AView.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                ShowDatePicker();
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                // The handlers are removed before base disposal, so a later click or focus event
                // cannot reach this renderer.
                Control.Click -= OnPickerClick;
                Control.FocusChange -= OnPickerFocusChange;

                if (_dialog != null)
                {
                    _dialog.Hide();
                    _dialog.Dispose();
                    _dialog = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        Drawable GetArrowDrawable()
        {
            return new BitmapDrawable(Resources, PickerArrow.GetArrowBitmap(Element.TextColor.ToAndroid()))
            {
                // With a gravity set, the bitmap is drawn at its own size, anchored right and
                // vertically centered, instead of being stretched across the field.
                Gravity = GravityFlags.Right | GravityFlags.CenterVertical
            };
        }

        void UpdateFont()
        {
            Typeface newTypeface;

            // If the FontFamily, FontSize, and FontAttribute properties are the defaults, we
            // do not want to make any changes to the typeface at all.
            if (Element.FontFamily == null &&
                Element.FontSize == Device.GetNamedSize (NamedSize.Default, typeof (Label), true) &&
                Element.FontAttributes == FontAttributes.None)
            {
                // Using Android's default. We will use Typeface.Default to keep the system's
                // accessibility features from being overridden.
                newTypeface = Typeface.Default;
            }
            else
            {
                // Not Android's default. We will use our extension to help obtain a Typeface
                // that matches the Font class settings.
                newTypeface = Font.OfSize (Element.FontFamily, Element.FontSize).WithAttributes (Element.FontAttributes).ToTypeface();
            }

            Control.Typeface = newTypeface;
            // The size is applied in scaled pixels even on the default path, so the system font
            // scale still affects it.
            Control.SetTextSize (ComplexUnitType.Sp, (float)Element.FontSize);
        }

        void UpdateTextColor()
        {
            if (Element.TextColor.IsDefault)
            {
                Control.SetTextColor(_defaultTextColors);
            }
            else
            {
                // Both states get the same ARGB value, so the text keeps the custom color when the
                // control is disabled.
                int[] thumb = new[] { Element.TextColor.ToAndroid().ToArgb(), Element.TextColor.ToAndroid().ToArgb() };

                Control.SetTextColor(new ColorStateList(s_colorStates, thumb));
            }
        }

        void OnPickerClick(object sender, EventArgs e)
        {
            ShowDatePicker();
        }

        void ShowDatePicker()
        {
            // Android months run from 0 to 11, so a Date in March (Month 3) opens the dialog on
            // index 2.
            CreateDatePickerDialog(
                Element.Date.Year,
                Element.Date.Month - 1,
                Element.Date.Day);

            _dialog.Show();
        }

        void CreateDatePickerDialog(int year, int month, int day)
        {
            // The date-set callback writes only Date and leaves SelectedDate as it was. It then
            // drops focus so that a later focus can reopen the picker, and it forgets the dialog.
            _dialog = new DatePickerDialog (Context, (o, e) =>
            {
                Element.Date = e.Date;
                ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                Control.ClearFocus();
                _dialog = null;
            }, year, month, day);

            // Done copies the picker's current date into both Date and SelectedDate, which
            // switches the text from the placeholder to the formatted date.
            _dialog.SetButton("Done", (sender, e) =>
            {
                Element.Date = _dialog.DatePicker.DateTime;
                Element.SelectedDate = _dialog.DatePicker.DateTime;
                ((IElementController)Element).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                Control.ClearFocus();
                _dialog = null;
            });

            _dialog.SetButton2("Clear", (sender, e) =>
            {
                Element.SelectedDate = null;
                // Raising the SelectedDate change explicitly makes OnElementPropertyChanged show
                // the placeholder. Unlike Done, this button leaves focus and _dialog untouched.
                Element.InvokePropertyChanged("SelectedDate");
            });
        }

        #endregion
    }
}

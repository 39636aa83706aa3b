/*
 * An Android EditText stands in for a custom date picker control. The text cannot be typed into;
 * clicking or focusing it opens a DatePickerDialog. The text shows the placeholder until a date is
 * selected, and after that the date in the control's Format. Instead of mapper entries, the
 * handler subscribes to the virtual view's PropertyChanged in ConnectHandler and unsubscribes in
 * DisconnectHandler, refreshing text, font and color as properties change. A right-aligned arrow
 * bitmap drawn in the text color serves as the field's background. The dialog's Done button writes
 * both SelectedDate and Date, and Clear resets SelectedDate to null.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;
using IxroVo.Cms;


namespace IxroVo.Droid.Handlers
{
    public class RockDatePickerHandler : ViewHandler<IxroVo.Cms.DatePicker, EditText>
    {
        /// <summary>
        /// The mapper has no entries; property updates arrive through View_PropertyChanged instead.
        /// </summary>
        public static IPropertyMapper<IxroVo.Cms.DatePicker, RockDatePickerHandler> Mapper = new PropertyMapper<IxroVo.Cms.DatePicker, RockDatePickerHandler>();

        /// <summary>
        /// The two state sets, enabled and not enabled (the negated attribute), pair one-to-one
        /// with the two-color array built in UpdateTextColor.
        /// </summary>
        private static readonly int[][] s_colorStates = new[]
        {
            new[] { global::Android.Resource.Attribute.StateEnabled },
            new[] { -global::Android.Resource.Attribute.StateEnabled },
        };

        private DatePickerDialog? _dialog;
        /// <summary>
        /// Captured from the freshly created EditText, so clearing TextColor on the control
        /// restores the theme's original colors.
        /// </summary>
        private ColorStateList? _defaultTextColors;

        public RockDatePickerHandler() : base(Mapper)
        {
        }

        protected override EditText CreatePlatformView()
        {
            var platformView = new EditText(Context);

            _defaultTextColors = platformView.TextColors;

            platformView.Background = GetArrowDrawable(platformView.Resources!);
            platformView.Click += OnPickerClick;
            platformView.Text = DatePicker.SelectedDate == null ? DatePicker.Placeholder : DatePicker.Date.ToString(DatePicker.Format);
            // A null KeyListener stops typing, so the text only changes through the dialog and
            // property updates.
            platformView.KeyListener = null;

            // Focus opens the dialog as well as a click, so moving into the field without tapping
            // also shows it.
            platformView.FocusChange += OnPickerFocusChange;

            platformView.Enabled = DatePicker.IsEnabled;
            platformView.SetPadding(0, 0, 0, 0);

            return platformView;
        }

        protected IxroVo.Cms.DatePicker DatePicker => VirtualView;

        protected override void ConnectHandler(EditText platformView)
        {
            base.ConnectHandler(platformView);

            // The early return skips the subscription and initial styling when no virtual view is
            // attached.
            if (DatePicker == null)
            {
                return;
            }

            DatePicker.PropertyChanged += View_PropertyChanged;

            UpdateFont();
            UpdateTextColor();
        }

        protected override void DisconnectHandler(EditText platformView)
        {
            DatePicker.PropertyChanged -= View_PropertyChanged;

            if (PlatformView != null)
            {
                PlatformView.Click -= OnPickerClick;
                PlatformView.FocusChange -= OnPickerFocusChange;

                // The open dialog is hidden and disposed, so it does not stay on screen after the
                // handler is detached.
                if (_dialog is not null)
                {
                    _dialog.Hide();
                    _dialog.Dispose();
                    _dialog = null;
                }
            }

            base.DisconnectHandler(platformView);
        }

        void View_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any date-related property recomputes the whole text: a null SelectedDate shows
            // Placeholder, and otherwise the selected date is formatted with Format.
            if (e.PropertyName == IxroVo.Cms.DatePicker.SelectedDateProperty.PropertyName
                || e.PropertyName == Microsoft.Maui.Controls.DatePicker.DateProperty.PropertyName
                || e.PropertyName == Microsoft.Maui.Controls.DatePicker.FormatProperty.PropertyName
                || e.PropertyName == IxroVo.Cms.DatePicker.PlaceholderProperty.PropertyName)
            {
                PlatformView.Text = DatePicker.SelectedDate != null ? DatePicker.SelectedDate.Value.ToString(DatePicker.Format) : DatePicker.Placeholder;
            }
            else if (e.PropertyName == Microsoft.Maui.Controls.InputView.FontAttributesProperty.PropertyName
                || e.PropertyName == Microsoft.Maui.Controls.InputView.FontFamilyProperty.PropertyName
                || e.PropertyName == Microsoft.Maui.Controls.InputView.FontSizeProperty.PropertyName)
            {
                UpdateFont();
            }
            else if (e.PropertyName == Microsoft.Maui.Controls.InputView.TextColorProperty.PropertyName)
            {
                UpdateTextColor();

                // Keep the arrow the same color as the text
                PlatformView.Background = GetArrowDrawable(PlatformView.Resources!);
            }
        }

        private void OnPickerFocusChange(object? sender, global::Android.Views.View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ShowDatePicker();
            }
        }

        /// <summary>
        /// Gets an arrow bitmap drawable, colored to the picker's text color (gray when none is set).
        /// This drawable is drawn vertically centered at the right side of the control.
        /// </summary>
        /// <param name="resources">Resources from the Android context so this method can get screen density</param>
        private BitmapDrawable GetArrowDrawable(global::Android.Content.Res.Resources resources)
        {
            // Gray is used when no text color is set, so the arrow stays visible.
            var textColor = DatePicker.TextColor is null ? Microsoft.Maui.Graphics.Colors.Gray : DatePicker.TextColor;
            var arrowBitmap = PickerArrow.GetArrowBitmap(textColor.ToAndroid());
            return new BitmapDrawable(resources, arrowBitmap)
            {
                Gravity = global::Android.Views.GravityFlags.CenterVertical | global::Android.Views.GravityFlags.Right
            };
        }

        private void UpdateFont()
        {
            // The typeface is always the platform default, whatever the font attributes; only the
            // size follows the control, in scale-independent pixels.
            PlatformView.Typeface = global::Android.Graphics.Typeface.Default;
            PlatformView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)DatePicker.FontSize);
        }

        private void UpdateTextColor()
        {
            if (DatePicker.TextColor is null)
            {
                PlatformView.SetTextColor(_defaultTextColors);
            }
            else
            {
                var androidColor = DatePicker.TextColor.ToAndroid();
                var colorArgb = androidColor.ToArgb();

                // Both states get the same ARGB value, so the text keeps the chosen color even
                // when the field is disabled.
                PlatformView.SetTextColor(new global::Android.Content.Res.ColorStateList(s_colorStates, new[]
                {
                    colorArgb,
                    colorArgb,
                }));
            }
        }

        private void OnPickerClick(object? sender, EventArgs e)
        {
            ShowDatePicker();
        }

        void ShowDatePicker()
        {
            // Android's date dialog counts months from zero, so March (Month 3) is passed as 2.
            CreateDatePickerDialog(DatePicker.Date.Year, DatePicker.Date.Month - 1, DatePicker.Date.Day);
            _dialog!.Show();
        }

        private void CreateDatePickerDialog(int year, int month, int day)
        {
            // A new dialog is built each time it is shown, starting at the control's current Date.
            _dialog = new DatePickerDialog(Context, (o, e) =>
            {
                DatePicker.Date = e.Date;
                ((IElementController)DatePicker).SetValueFromRenderer(Microsoft.Maui.Controls.DatePicker.IsFocusedProperty, false);
                PlatformView.ClearFocus();
                _dialog = null;
            }, year, month, day);

            _dialog.SetButton("Done", (sender, e) =>
            {
                // The date currently shown in the dialog's picker is read directly, whether or not
                // the user changed it.
                var pickedDate = _dialog.DatePicker.DateTime;
                // SelectedDate is set before Date, and each change raises PropertyChanged, so the
                // text switches from the placeholder to the formatted date.
                DatePicker.SelectedDate = pickedDate;
                DatePicker.Date = pickedDate;
                ((IElementController)DatePicker).SetValueFromRenderer(Microsoft.Maui.Controls.DatePicker.IsFocusedProperty, false);
                PlatformView.ClearFocus();
                _dialog = null;
            });
            _dialog.SetButton2("Clear", (sender, e) =>
            {
                // InvokePropertyChanged is called with the SelectedDate name, the name
                // View_PropertyChanged checks to put the Placeholder back into the text.
                DatePicker.SelectedDate = null;
                DatePicker.InvokePropertyChanged(nameof(IxroVo.Cms.DatePicker.SelectedDate));
            });
        }
    }
}

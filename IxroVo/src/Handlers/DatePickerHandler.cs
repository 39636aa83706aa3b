/*
 * Turns the borderless Android date field into a Cms.DatePicker whose SelectedDate may be empty.
 * With no date the field shows Placeholder in PlaceholderColor; otherwise it shows the date
 * formatted with Format. Tapping or focusing the field opens a native DatePickerDialog whose Done
 * and Clear buttons write SelectedDate back to the view. Date, font, color and format mappings end
 * by rewriting the text through PlatformMapSelectedDate, so the custom text replaces whatever the
 * base mappers set. A drop-down arrow bitmap in the text color serves as the background.
 */
using System;

using Android.App;

using Microsoft.Extensions.DependencyInjection;
using Text = Android.Text;

using Android.Graphics.Drawables;
using Android.Views;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using AColor = Android.Graphics.Color;
using Path = Android.Graphics.Path;
using Microsoft.Maui.Graphics;

using IxroVo.Droid;

namespace IxroVo.Handlers
{
    public class DatePickerHandler : BorderlessDatePickerHandler
    {
        /// <summary>
        /// Null when the virtual view is not a Cms.DatePicker; the methods below assume it is not.
        /// </summary>
        protected Cms.DatePicker DatePicker => VirtualView as Cms.DatePicker;

        /// <summary>
        /// Enabled and disabled states; UpdateTextColor gives both the same color, so disabling the
        /// field does not change its text color.
        /// </summary>
        private static readonly int[][] s_colorStates = new[]
        {
            new[] { Android.Resource.Attribute.StateEnabled },
            new[] { -Android.Resource.Attribute.StateEnabled }
        };

        /// <summary>
        /// The open dialog, set to null once a date is set or Done is pressed; OnDoneClick reads
        /// the chosen value from it.
        /// </summary>
        private Android.App.DatePickerDialog _dialog;

        /// <summary>
        /// The native text colors captured before any mapping runs, restored when neither a
        /// placeholder color nor TextColor applies.
        /// </summary>
        private Android.Content.Res.ColorStateList _defaultTextColors;

        protected override Microsoft.Maui.Platform.MauiDatePicker CreatePlatformView()
        {
            var textView = base.CreatePlatformView();
            _defaultTextColors = textView.TextColors;

            textView.Background = GetArrowDrawable();

            textView.Click += OnPickerClick;

            // With no key listener the keyboard cannot type into the field, so the value changes
            // only through the dialog.
            textView.KeyListener = null;
            textView.FocusChange += OnPickerFocusChange;
            textView.Enabled = DatePicker.IsEnabled;
            textView.SetPadding(0, 0, 0, 0);

            return textView;
        }

        private void PlatformMapSelectedDate()
        {
            // When no date is chosen, Placeholder is shown, so an empty value never displays Date.
            PlatformView.Text = DatePicker.SelectedDate.HasValue ? DatePicker.SelectedDate.Value.ToString(DatePicker.Format) :  DatePicker.Placeholder;
        }

        private void PlatformMapTextColor()
        {
            UpdateTextColor();
            PlatformView.Background = GetArrowDrawable();
        }

        private void PlatformMapFont()
        {
            UpdateFont();
        }

        private static void MapSelectedDate(DatePickerHandler handler, IDatePicker datePicker)
        {
            // Base MapDate runs first, then the color is chosen from the new SelectedDate. The
            // text is written last so the placeholder or custom format replaces the base text.
            MapDate(handler, datePicker);
            handler.PlatformMapTextColor();
            handler.PlatformMapSelectedDate();
        }

        private static void MapPlaceholderColor(DatePickerHandler handler, IDatePicker datePicker)
        {
            MapDate(handler, datePicker);
            handler.PlatformMapTextColor();
            handler.PlatformMapSelectedDate();
        }

        private static void MapFont(DatePickerHandler handler, IDatePicker datePicker)
        {
            Microsoft.Maui.Handlers.DatePickerHandler.MapFont(handler, datePicker);
            handler.PlatformMapFont();
            handler.PlatformMapSelectedDate();
        }

        private static void MapTextColor(DatePickerHandler handler, IDatePicker datePicker)
        {
            Microsoft.Maui.Handlers.DatePickerHandler.MapTextColor(handler, datePicker);
            handler.PlatformMapTextColor();
            handler.PlatformMapSelectedDate();
        }

        private static void MapFormat(DatePickerHandler handler, IDatePicker datePicker)
        {
            Microsoft.Maui.Handlers.DatePickerHandler.MapFormat(handler, datePicker);
            handler.PlatformMapSelectedDate();
        }

        /// <summary>
        /// Assigned in the static constructor, which runs before any instance constructor passes it
        /// to the base.
        /// </summary>
        public static IPropertyMapper<Microsoft.Maui.IDatePicker, DatePickerHandler> RockDatePickerMapper;

        public DatePickerHandler() : base(RockDatePickerMapper)
        {
        }

        static DatePickerHandler()
        {
            // Chains onto BorderlessDatePickerMapper, so the Background override and all MAUI
            // mappings stay; Date, SelectedDate and Placeholder changes route through
            // MapSelectedDate.
            RockDatePickerMapper = new PropertyMapper<Microsoft.Maui.IDatePicker, DatePickerHandler>(BorderlessDatePickerHandler.BorderlessDatePickerMapper)
            {
                [nameof(Cms.DatePicker.SelectedDate)] = MapSelectedDate,
                [Microsoft.Maui.Controls.DatePicker.DateProperty.PropertyName] = MapSelectedDate,
                [Microsoft.Maui.Controls.DatePicker.FormatProperty.PropertyName] = MapSelectedDate,
                [nameof(Cms.DatePicker.Placeholder)] = MapSelectedDate,
                [nameof(Microsoft.Maui.Controls.DatePicker.FontAttributes)] = MapFont,
                [nameof(Microsoft.Maui.Controls.DatePicker.FontFamily)] = MapFont,
                [nameof(Microsoft.Maui.Controls.DatePicker.FontSize)] = MapFont,
                [nameof(ITextStyle.TextColor)] = MapTextColor,
                [nameof(Cms.DatePicker.PlaceholderColor)] = MapPlaceholderColor,
                [nameof(Microsoft.Maui.Controls.DatePicker.Format)] = MapFormat,
            };
        }

        private void OnPickerFocusChange(object sender, global::Android.Views.View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                ShowDatePicker();
        }

        Drawable GetArrowDrawable()
        {
            // Without a TextColor the arrow uses a fixed fallback color. Gravity centers the
            // bitmap vertically instead of stretching it over the field.
            var color = VirtualView.TextColor ?? Color.FromArgb("#8b8ba7");

            return new BitmapDrawable(Context.Resources, PickerArrow.GetArrowBitmap(color.ToPlatform()))
            {
                Gravity = GravityFlags.CenterVertical
            };
        }

        void UpdateFont()
        {
            Android.Graphics.Typeface newTypeface = null;

            // With no family and no attributes, the platform default typeface is used; otherwise
            // the font manager resolves family, size and attributes. Size is applied in sp from
            // FontSize in both cases.
            if ((DatePicker.FontFamily == null
                && DatePicker.FontAttributes == Microsoft.Maui.Controls.FontAttributes.None))
            {
                newTypeface = Android.Graphics.Typeface.Default;
            }
            else
            {
                IFontManager fontManager = MauiContext.Services.GetRequiredService<IFontManager>();
                newTypeface = Microsoft.Maui.Font.OfSize(DatePicker.FontFamily, DatePicker.FontSize).WithAttributes(DatePicker.FontAttributes).ToTypeface(fontManager);
            }

            PlatformView.Typeface = newTypeface;
            PlatformView.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)DatePicker.FontSize);
        }

        void UpdateTextColor()
        {
            // The placeholder color applies only while SelectedDate is null and PlaceholderColor
            // is set to a non-default color. Otherwise TextColor is tried, then the captured
            // default colors.
            var showPlaceholder = DatePicker.SelectedDate == null && DatePicker.PlaceholderColor != null && DatePicker.PlaceholderColor.IsNotDefault();
            var textColor = DatePicker.TextColor;

            if (showPlaceholder)
            {
                int[] textColors = new int[] {
                    DatePicker.PlaceholderColor.ToPlatform().ToArgb(),
                    DatePicker.PlaceholderColor.ToPlatform().ToArgb()
                };

                PlatformView.SetTextColor(new Android.Content.Res.ColorStateList(s_colorStates, textColors));
            }
            else if (textColor != null)
            {
                int[] textColors = new int[] {
                    textColor.ToPlatform().ToArgb(),
                    textColor.ToPlatform().ToArgb()
                };

                PlatformView.SetTextColor(new Android.Content.Res.ColorStateList(s_colorStates, textColors));
            }
            else if (_defaultTextColors != null)
            {
                PlatformView.SetTextColor(_defaultTextColors);
            }

            PlatformView.Background = GetArrowDrawable();
        }


        void OnPickerClick(object sender, EventArgs e)
        {
            ShowDatePicker();
        }

        void ShowDatePicker()
        {
            // Android months are zero-based, so a Date in March (month 3) opens the dialog at
            // month 2.
            CreateCustomDatePickerDialog(
                DatePicker.Date.Year,
                DatePicker.Date.Month - 1,
                DatePicker.Date.Day);

            _dialog.Show();
        }

        void CreateCustomDatePickerDialog(int year, int month, int day)
        {
            _dialog = new DatePickerDialog(Context, OnDateSet, year, month, day);
            // Done writes SelectedDate from the dialog picker's current value; Clear sets
            // SelectedDate to null.
            _dialog.SetButton("Done", OnDoneClick);
            _dialog.SetButton2("Clear", OnClearClick);
        }

        void OnDateSet(object o, DatePickerDialog.DateSetEventArgs e)
        {
            // Clearing IsFocused and dropping native focus lets a later focus change open the
            // dialog again.
            DatePicker.Date = e.Date;
            ((IElementController)DatePicker).SetValueFromRenderer(Microsoft.Maui.Controls.VisualElement.IsFocusedProperty, false);
            PlatformView.ClearFocus();
            _dialog = null;
        }

        void OnDoneClick(object sender, Android.Content.DialogClickEventArgs e)
        {
            DatePicker.SelectedDate = _dialog.DatePicker.DateTime;
            ((IElementController)DatePicker).SetValueFromRenderer(Microsoft.Maui.Controls.VisualElement.IsFocusedProperty, false);
            PlatformView.ClearFocus();
            _dialog = null;
        }

        void OnClearClick(object sender, Android.Content.DialogClickEventArgs e)
        {
            DatePicker.SelectedDate = null;
            DatePicker.InvokePropertyChanged( "SelectedDate" );
        }
    }
}

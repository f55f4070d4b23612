/*
 * Shows Android's DatePickerDialog opened on a given day and limited to a range, and passes the
 * chosen date to a callback.
 */
using System;
using Android.App;
using Android.OS;

namespace Droid.Fragments
{
    /// <summary>
    /// A date picker between a first and a last day; the picked day goes to the callback.
    /// </summary>
    public class DatePickerFragment : DialogFragment
    {
        public const string TAG = "DatePickerFragment";

        Action<DateTime> _onDateSelected;
        DateTime _date, _min, _max;

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, DateTime date, DateTime min, DateTime max)
        {
            return new DatePickerFragment { _onDateSelected = onDateSelected, _date = date, _min = min, _max = max };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // DateTime months run 1–12 and the picker's months run 0–11, so June (6) is passed as
            // 5.
            var dialog = new DatePickerDialog(Activity, (sender, e) => _onDateSelected?.Invoke(e.Date), _date.Year, _date.Month - 1, _date.Day);
            // The limits are Unix milliseconds. _min is cut to midnight so that its whole day
            // stays pickable, while _max keeps its time of day.
            dialog.DatePicker.MinDate = new DateTimeOffset(_min.Date).ToUnixTimeMilliseconds();
            dialog.DatePicker.MaxDate = new DateTimeOffset(_max).ToUnixTimeMilliseconds();
            return dialog;
        }
    }
}

/*
 * Turns a DateTime binding value into a bool for feedback visibility: true only when the value is
 * not after the start of today.
 */
using System;
using Xamarin.Forms;

namespace MultiEventsApp
{
    public class CheckFeedbackVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Today is midnight, so 10:00 today counts as later and gives false.
            if ((DateTime)value > DateTime.Today)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}

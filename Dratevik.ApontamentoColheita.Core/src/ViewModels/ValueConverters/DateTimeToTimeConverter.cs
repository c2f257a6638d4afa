/*
 * Shows a time as 24-hour "HH:mm", with null shown as "00:00". Back-conversion turns blank text
 * into today at midnight. Otherwise it uses DateTime.Parse, which puts text such as "07:30" on
 * today's date and throws FormatException on unreadable text.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class DateTimeToTimeConverter : MvxValueConverter<DateTime?, String>
    {
        protected override String Convert(DateTime? data, Type targetType, object parameter, CultureInfo culture)
        {
            if (!data.HasValue)
            {
                return "00:00";
            }

            return data.Value.ToString("HH:mm");
        }

        protected override DateTime? ConvertBack(String value, Type targetType, object parameter, CultureInfo culture)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            }
            return DateTime.Parse(value);
        }
    }
}

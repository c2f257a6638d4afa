/*
 * Turns a decimal count of hours into clock text, so 1.5 becomes "01:30", with null or zero shown
 * as "00:00"; only the hour and minute of the built DateTime are printed.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class TotalHoursToDateTimeConverter : MvxValueConverter<decimal?, String>
    {
        protected override String Convert(decimal? totalDeHoras, Type targetType, object parameter, CultureInfo culture)
        {
            if (totalDeHoras == null || totalDeHoras == Decimal.Zero)
            {
                return "00:00";
            }

            return new DateTime(TimeSpan.FromHours((double)totalDeHoras.Value).Ticks).ToString("HH:mm");
        }
    }
}

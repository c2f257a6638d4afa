/*
 * Always shows three decimals, with null shown as zero, so 1.5 becomes "1.500"; the decimal
 * separator comes from the current culture.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class DecimalToStringConverter : MvxValueConverter<decimal?, String>
    {
        protected override String Convert(decimal? value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value.HasValue)
            {
                value = Decimal.Zero;
            }
            return value.Value.ToString("0.000");
        }
    }
}

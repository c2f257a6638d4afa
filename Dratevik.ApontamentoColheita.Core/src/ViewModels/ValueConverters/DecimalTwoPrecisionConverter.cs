/*
 * Shows at most two decimals and drops trailing zeros, so 2.50 becomes "2.5" and 3 becomes "3".
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class DecimalTwoPrecisionConverter : MvxValueConverter<decimal?, String>
    {
        protected override String Convert(decimal? hour, Type targetType, object parameter, CultureInfo culture)
        {
            return hour.Value.ToString("0.##");            
        }
    }
}

/*
 * Writes a date as weekday, day, month name and year in the current culture, with the first letter
 * upper-cased, so "segunda-feira" becomes "Segunda-feira"; null gives an empty string.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class DateTimeToExtenseText : MvxValueConverter<DateTime?, String>
    {
        protected override String Convert(DateTime? data, Type targetType, object parameter, CultureInfo culture)
        {
            if (data.HasValue)
            {
                String textoData = data.Value.ToString("dddd, dd MMMM yyyy");
                return Char.ToUpper(textoData[0]).ToString() + textoData.Substring(1);
            }

            return String.Empty;
        }
    }
}

/*
 * Formats a nullable date for display, choosing the pattern by the app's current language; month
 * names come from the thread's current culture, not the culture argument.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    /// <summary>
    /// Abbreviated day-month for PT_BR and full month-day otherwise; a null date throws.
    /// </summary>
    public class DateToTextAbrevConverter : MvxValueConverter<DateTime?, String>
    {
        protected override String Convert(DateTime? data, Type targetType, object parameter, CultureInfo culture)
        {
            if (ControleIdioma.IdiomaAtual.Equals(IdiomaType.Portugues))
            {
                // For 5 March this gives "05" followed by the culture's abbreviated month name.
                return data.Value.ToString("dd MMM");
            }
            // For 5 March this gives "March 05" under an English culture.
            return data.Value.ToString("MMMM dd");
	    }
    }
}

/*
 * Formats day-first when ControleIdioma.IdiomaAtual is Portugues, otherwise month-first. The "/"
 * in the patterns is the current culture's date separator, and the culture argument is not used.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class DateTimeToStringConverter : MvxValueConverter<DateTime?, String>
    {
        protected override String Convert(DateTime? data, Type targetType, object parameter, CultureInfo culture)
        {
            if (ControleIdioma.IdiomaAtual.Equals(IdiomaType.Portugues))
            {
                return data.Value.ToString("dd/MM/yyyy");
            }

            return data.Value.ToString("MM/dd/yyyy");
        }
    }
}

/*
 * Lets MvvmCross bindings show an AgrupamentoTalhaoType value as text, using the string its
 * GetStringValue returns.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using MvvmCross.Platform.Converters;
using System;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class AgrupamentoTalhaoToStringConverter : MvxValueConverter<AgrupamentoTalhaoType, string>
    {
        /// <summary>
        /// Only the forward direction is overridden here; targetType, parameter and culture are
        /// ignored, so the text never varies by locale.
        /// </summary>
        protected override string Convert(AgrupamentoTalhaoType value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.GetStringValue();
        }
    }
}

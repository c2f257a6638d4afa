/*
 * Display text for an AgrupamentoOperacaoType comes straight from GetStringValue(); only the
 * forward conversion is defined, with no ConvertBack.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class AgrupamentoOperacaoToStringConverter : MvxValueConverter<AgrupamentoOperacaoType, String>
    {
        protected override String Convert(AgrupamentoOperacaoType value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.GetStringValue();
        }
    }
}

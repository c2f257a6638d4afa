/*
 * An AgrupamentoTalhaoType becomes its GetStringValue() text for display; this converter defines
 * Convert alone and nothing for the reverse direction.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class AgrupamentoTalhaoToStringConverter : MvxValueConverter<AgrupamentoTalhaoType, String>
    {
        protected override String Convert(AgrupamentoTalhaoType value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.GetStringValue();
        }
    }
}

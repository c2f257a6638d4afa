/*
 * Shows an AgrupamentoBoletimColheitaType value as text by returning its GetStringValue() result;
 * only the forward Convert is defined here.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class AgrupamentoConsultaToStringConverter : MvxValueConverter<AgrupamentoBoletimColheitaType, String>
    {
        protected override String Convert(AgrupamentoBoletimColheitaType value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.GetStringValue();
        }
    }
}

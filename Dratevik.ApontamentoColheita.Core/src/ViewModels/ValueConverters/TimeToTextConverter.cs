/*
 * Shows the time part as 24-hour "HH:mm", or an empty string for null, unlike the "00:00" and null
 * that the other time converters give.
 */
using System;
using System.Globalization;

using MvvmCross.Platform.Converters;

using Dratevik.MobileFramework.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.ViewModels.ValueConverters
{
    public class TimeToTextConverter : MvxValueConverter<DateTime?, String>
    {
        protected override String Convert(DateTime? data, Type targetType, object parameter, CultureInfo culture)
        {
            if (data.HasValue)
            {
                return data.Value.ToString("HH:mm");
            }

            return String.Empty;
        }
    }
}

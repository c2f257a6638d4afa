/*
 * Returns the hours between two instants, rounded to three decimals; an end before the start is
 * moved one day later, so 22:00 to 02:00 gives 4.
 */
using System;

namespace Dratevik.ApontamentoColheita.Core.Util
{
    public class CalculadoraTempo
    {
        public static decimal CalculaQuantidadeDeHorasTotais(DateTime dataHoraInicio, DateTime dataHoraFim)
        {
            if (dataHoraInicio > dataHoraFim)
            {
                dataHoraFim += TimeSpan.FromDays(1);
            }
            return Math.Round(Convert.ToDecimal(dataHoraFim.Subtract(dataHoraInicio).TotalHours), 3);
        }
    }
}

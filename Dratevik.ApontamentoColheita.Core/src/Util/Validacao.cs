/*
 * Checks whether text reads as a time: after trimming it needs at least five characters, with the
 * first two parsing as an hour 0–23 and the fourth and fifth as a minute 0–59.
 */
using System;

namespace Dratevik.ApontamentoColheita.Core.Util
{
    public class Validacao
    {
        public static bool IsHorarioValido(string textoHorario)
        {
            if (String.IsNullOrWhiteSpace(textoHorario))
            {
                return false;
            }

            textoHorario = textoHorario.Trim();

            // The third character is never looked at and anything past the fifth is ignored, so
            // "07:45" and "07h45:99" both pass, while "7:45" stops here.
            if (textoHorario.Length < 5)
            {
                return false;
            }

            int hora;
            // TryParse accepts a leading sign, so a negative part such as "-1:30" is refused here.
            if (!Int32.TryParse(textoHorario.Substring(0, 2), out hora) || hora < 0 || hora > 23)
            {
                return false;
            }

            int minuto;
            if (!Int32.TryParse(textoHorario.Substring(3, 2), out minuto) || minuto < 0 || minuto > 59)
            {
                return false;
            }

            return true;
        }
    }
}

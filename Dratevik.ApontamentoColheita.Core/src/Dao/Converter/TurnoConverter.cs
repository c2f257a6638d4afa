/*
 * Maps Turno between the model, whose start and end hours are nullable DateTime, and the entity,
 * which stores them as text. Reading parses non-blank text with the invariant culture. Writing
 * formats present values as "yyyy-MM-dd HH:mm:ss". Codigo, Descricao, CodigoFornecedor and
 * NumeroHoras pass through unchanged, and NumeroHoras is not recomputed from the two hours.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;
using System.Globalization;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class TurnoConverter : IConverter<Turno, TurnoEntity>
    {
        public Turno EntityToPOCO(TurnoEntity input)
        {
            Turno turno = new Turno()
            {
                Codigo = input.Codigo,
                Descricao = input.Descricao,
                CodigoFornecedor = input.CodigoFornecedor,
                NumeroHoras = input.NumeroHoras
            };

            // If the stored text holds only a time, DateTime.Parse fills in the current date, so
            // the date part of HoraInicio depends on when the record is read.
            if (!string.IsNullOrWhiteSpace(input.HoraInicio))
            {
                turno.HoraInicio = DateTime.Parse(input.HoraInicio, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrWhiteSpace(input.HoraFim))
            {
                turno.HoraFim = DateTime.Parse(input.HoraFim, CultureInfo.InvariantCulture);
            }

            return turno;
        }

        public TurnoEntity POCOToEntity(Turno input)
        {
            TurnoEntity turno = new TurnoEntity()
            {
                Codigo = input.Codigo,
                Descricao = input.Descricao,
                CodigoFornecedor = input.CodigoFornecedor,
                NumeroHoras = input.NumeroHoras
            };

            // The full date and time are written even for a shift hour, so any date part picked up
            // on read is stored back on the next write.
            if (input.HoraInicio.HasValue)
            {
                turno.HoraInicio = input.HoraInicio.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            if (input.HoraFim.HasValue)
            {
                turno.HoraFim = input.HoraFim.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return turno;

        }
    }
}

/*
 * Maps equipment records between the stored entity and the model in both directions, copying eight
 * plain fields as they are and handling the two nullable dates apart. Reading parses stored date
 * text with the invariant culture; writing formats dates with a fixed 24-hour pattern, so the two
 * methods round-trip each other at whole-second precision. Neither method keeps state, so calls
 * may come in any order.
 */
using System;
using Dratevik.MobileFramework.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using System.Globalization;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    /// <summary>
    /// Converts equipment records; start and end dates round-trip as invariant text with whole
    /// seconds only.
    /// </summary>
    public class EquipamentoConverter : IConverter<Equipamento, EquipamentoEntity>
    {
        /// <summary>
        /// Builds a new model on every call; a null input throws on the first field read.
        /// </summary>
        public Equipamento EntityToPOCO(EquipamentoEntity input)
        {
            // One pair of names differs: the entity's CodigodAssocEquipFrenteOper feeds the
            // model's CodigoAssocEquipFrenteOper, and POCOToEntity maps it back the same way.
            Equipamento equipamento = new Equipamento()
            {
                CodigoAssocEquipFrenteOper = input.CodigodAssocEquipFrenteOper,
                CodigoEquipamento = input.CodigoEquipamento,
                CodigoFrenteOperacao = input.CodigoFrenteOperacao,
                Descricao = input.Descricao,
                CodigoFornecedor = input.CodigoFornecedor,
                DescricaoFamilia = input.DescricaoFamilia,
                CodigoFamiliaEquipamento = input.CodigoFamiliaEquipamento,
                ValorCapacidade = input.ValorCapacidade
            };

            // Blank text gives a null date; unparsable text throws instead of being skipped.
            if (!string.IsNullOrWhiteSpace(input.DataInicio))
            {
                // Text such as "2016-08-01 18:30:00" parses to 1 August 2016 at 18:30 with no time
                // zone offset attached.
                equipamento.DataInicio = DateTime.Parse(input.DataInicio, CultureInfo.InvariantCulture);
            }

            // Checked apart from DataInicio, so a row can have a start date and no end date.
            if (!string.IsNullOrWhiteSpace(input.DataFim))
            {
                equipamento.DataFim = DateTime.Parse(input.DataFim, CultureInfo.InvariantCulture);
            }

            return equipamento;

        }

        public EquipamentoEntity POCOToEntity(Equipamento input)
        {
            EquipamentoEntity equipamento = new EquipamentoEntity()
            {
                CodigodAssocEquipFrenteOper = input.CodigoAssocEquipFrenteOper,
                CodigoEquipamento = input.CodigoEquipamento,
                CodigoFrenteOperacao = input.CodigoFrenteOperacao,
                Descricao = input.Descricao,
                CodigoFornecedor = input.CodigoFornecedor,
                DescricaoFamilia = input.DescricaoFamilia,
                CodigoFamiliaEquipamento = input.CodigoFamiliaEquipamento,
                ValorCapacidade = input.ValorCapacidade
            };

            // The date pattern writes culture-dependent separators only if the current culture
            // changes ':' or '-' handling; the pattern itself is fixed, matching the invariant
            // parse.
            if (input.DataInicio.HasValue)
            {
                // A start of 06:30:45.250 is written as "... 06:30:45", dropping the 250 ms, and
                // HH keeps the 24-hour clock, so no AM/PM marker is needed.
                equipamento.DataInicio = input.DataInicio.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            if (input.DataFim.HasValue)
            {
                equipamento.DataFim = input.DataFim.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return equipamento;

        }
    }
}

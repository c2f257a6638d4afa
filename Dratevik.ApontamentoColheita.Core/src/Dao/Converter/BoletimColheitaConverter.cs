/*
 * Converts harvest bulletin records between the stored entity and the model, copying the shared
 * fields one for one and turning the three date columns between text and nullable DateTime.
 * EntityToPOCO parses with the invariant culture and POCOToEntity writes "yyyy-MM-dd HH:mm:ss"
 * with the same culture, so a date written by one method reads back through the other to the same
 * second. One field changes name on the way: CdParada on the entity, CodigoParada on the model.
 * Each call builds a new object and the class keeps no state.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    /// <summary>
    /// Maps harvest bulletins between the stored row and the model, converting text dates to
    /// DateTime and back.
    /// </summary>
    public class BoletimColheitaConverter : IConverter<BoletimColheita, BoletimColheitaEntity>
    {
        /// <summary>
        /// Builds the model from a row. An empty or whitespace date column leaves the model date
        /// null.
        /// </summary>
        public BoletimColheita EntityToPOCO(BoletimColheitaEntity input)
        {
            // Plain field copy. A null input throws NullReferenceException here, before any date
            // handling. A field added to both types must be added here and in POCOToEntity, or it
            // is silently dropped in that direction.
            var retorno = new BoletimColheita
            {
                Codigo = input.Codigo,
                RefBoletimDispositivo = input.RefBoletimDispositivo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                CodigoFrenteOperacao = input.CodigoFrenteOperacao,
                CodigoTurno = input.CodigoTurno,
                CodigoEquipamento = input.CodigoEquipamento,
                CodigoFuncionarioOperador = input.CodigoFuncionarioOperador,
                NumHorimetroIni = input.NumHorimetroIni,
                NumHorimetroFim = input.NumHorimetroFim,
                FlagHorimetroQuebrado = input.FlagHorimetroQuebrado,
                QtdProducao= input.QtdProducao,
                VlrVolumeApontado = input.VlrVolumeApontado,
                VlrProducao = input.VlrProducao,
                CodigoProduto = input.CodigoProduto,
                NroRecursos = input.NroRecursos,
                FlagCtoOperacao = input.FlagCtoOperacao,
                CodigoOperacaoAnterior = input.CodigoOperacaoAnterior,
                CodigoFornecedorAnterior = input.CodigoFornecedorAnterior,
                CodigoProdutoAnterior = input.CodigoProdutoAnterior,
                CodigoFuncionarioDigitador = input.CodigoFuncionarioDigitador,
                CodigoParada = input.CdParada,
                CodigoUnidade = input.CodigoUnidade,
                QtdDuracao = input.QtdDuracao,                                                  
                Observacao = input.Observacao,
                TipBoletim = input.TipBoletim,
                FoiEnviadoParaOServidor =input.FoiEnviadoParaOServidor,
                CodigoBoletimColheitaOperacao = input.CodigoBoletimColheitaOperacao,
                CodigoAssocEquipamento = input.CodigoAssocEquipamento,
                CodigoAssocParada = input.CodigoAssocParada,
                QtdToras = input.QtdToras,
                AuxRefBoletimDispositivo = input.AuxRefBoletimDispositivo
            };

            // Parses with the invariant culture to match the fixed write format. Text in another
            // format throws FormatException.
            if (!String.IsNullOrWhiteSpace(input.DataHoraIniOperacao))
                retorno.DataHoraIniOperacao = DateTime.Parse(input.DataHoraIniOperacao, System.Globalization.CultureInfo.InvariantCulture);

            // Each date is parsed on its own. The code does not check that the end time falls
            // after the start, so both values come through as stored.
            if (!String.IsNullOrWhiteSpace(input.DataHoraFimOperacao))
                retorno.DataHoraFimOperacao = DateTime.Parse(input.DataHoraFimOperacao, System.Globalization.CultureInfo.InvariantCulture);

            // POCOToEntity writes this date with the full time format, so any time of day it held
            // comes back here too, not just midnight.
            if (!String.IsNullOrWhiteSpace(input.DataOperacao))
                retorno.DataOperacao = DateTime.Parse(input.DataOperacao, System.Globalization.CultureInfo.InvariantCulture);
                       
            // Date columns that were empty or whitespace leave the matching model properties
            // unset, so they are null rather than DateTime.MinValue.
            return retorno;
        }

        /// <summary>
        /// Builds a row from the model. Dates are written only when set, so unset ones stay null in
        /// the row.
        /// </summary>
        public BoletimColheitaEntity POCOToEntity(BoletimColheita input)
        {
            // Mirror of the copy in EntityToPOCO, including the CodigoParada to CdParada rename.
            // Keep both lists matched field for field.
            var retorno = new BoletimColheitaEntity
            {
                Codigo = input.Codigo,
                RefBoletimDispositivo = input.RefBoletimDispositivo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                CodigoFrenteOperacao = input.CodigoFrenteOperacao,
                CodigoTurno = input.CodigoTurno,
                CodigoEquipamento = input.CodigoEquipamento,
                CodigoFuncionarioOperador = input.CodigoFuncionarioOperador,
                NumHorimetroIni = input.NumHorimetroIni,
                NumHorimetroFim = input.NumHorimetroFim,
                FlagHorimetroQuebrado = input.FlagHorimetroQuebrado,
                QtdProducao = input.QtdProducao,
                VlrVolumeApontado = input.VlrVolumeApontado,
                VlrProducao = input.VlrProducao,
                CodigoProduto = input.CodigoProduto,
                NroRecursos = input.NroRecursos,
                FlagCtoOperacao = input.FlagCtoOperacao,
                CodigoOperacaoAnterior = input.CodigoOperacaoAnterior,
                CodigoFornecedorAnterior = input.CodigoFornecedorAnterior,
                CodigoProdutoAnterior = input.CodigoProdutoAnterior,
                CodigoFuncionarioDigitador = input.CodigoFuncionarioDigitador,
                CdParada = input.CodigoParada,
                CodigoUnidade = input.CodigoUnidade,
                QtdDuracao = input.QtdDuracao,
                Observacao = input.Observacao,
                TipBoletim= input.TipBoletim,
                FoiEnviadoParaOServidor = input.FoiEnviadoParaOServidor,
                CodigoBoletimColheitaOperacao = input.CodigoBoletimColheitaOperacao,
                CodigoAssocEquipamento = input.CodigoAssocEquipamento,
                CodigoAssocParada = input.CodigoAssocParada,
                QtdToras = input.QtdToras,
                AuxRefBoletimDispositivo = input.AuxRefBoletimDispositivo

            };

            // The 24-hour format drops sub-second precision. A time of 2:05:07.900 pm is stored as
            // "14:05:07".
            if (input.DataHoraFimOperacao.HasValue)
                retorno.DataHoraFimOperacao = input.DataHoraFimOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            // The format has no time zone. A UTC value is written as its UTC clock time, and
            // reading it back through EntityToPOCO gives the same clock time with Kind
            // Unspecified, so the UTC marker is lost.
            if (input.DataHoraIniOperacao.HasValue)
                retorno.DataHoraIniOperacao = input.DataHoraIniOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            // This column uses the same full date-and-time format as the other two, so a value
            // carrying a time of day keeps that time in storage.
            if (input.DataOperacao.HasValue)
                retorno.DataOperacao = input.DataOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            // Date properties that were null in the model are never assigned, so the entity's date
            // columns keep their defaults, and EntityToPOCO reads those back as null only if they
            // are empty or whitespace.
            return retorno;
        }
    }
}

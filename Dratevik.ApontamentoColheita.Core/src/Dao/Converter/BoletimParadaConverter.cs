/*
 * Maps BoletimParada between the model, which holds its three dates as nullable DateTime, and the
 * entity, which holds them as text. Reading parses each date with the invariant culture only when
 * its text is not blank, and leaves the model date unset otherwise. Writing formats each present
 * date as "yyyy-MM-dd HH:mm:ss" with the invariant culture, which the read side parses back. The
 * stop code is named CdParada on the entity and CodigoParada on the model. On write, the equipment
 * code comes from the attached equipment object when there is one.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;
using System.Globalization;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class BoletimParadaConverter : IConverter<BoletimParada, BoletimParadaEntity>
    {
        public BoletimParada EntityToPOCO(BoletimParadaEntity input)
        {
            BoletimParada boletimParada = new BoletimParada()
            {
                Codigo = input.Codigo,
                FlagHorimetroQuebrado = input.FlagHorimetroQuebrado,
                NumHorimetroFim = input.NumHorimetroFim,
                NumHorimetroIni = input.NumHorimetroIni,
                CodigoBoletimColheitaOperacao = input.CodigoBoletimColheitaOperacao,
                CodigoFuncionarioDigitador = input.CodigoFuncionarioDigitador,
                CodigoFuncionarioOperador = input.CodigoFuncionarioOperador,
                QtdDuracao = input.QtdDuracao,
                CodigoUnidade = input.CodigoUnidade,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                CodigoAssocEquipamento = input.CodigoAssocEquipamento,
                CodigoParada = input.CdParada,
                CodigoAssocParada = input.CodigoAssocParada,
                FoiEnviadoParaOServidor = input.FoiEnviadoParaOServidor
            };

            // Null, empty or whitespace text leaves the date unset instead of reaching
            // DateTime.Parse. Non-blank text that does not parse still throws FormatException. The
            // same rule applies to all three date fields.
            if (!string.IsNullOrWhiteSpace(input.DataHoraIniOperacao))
            {
                boletimParada.DataHoraIniOperacao = DateTime.Parse(input.DataHoraIniOperacao, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrWhiteSpace(input.DataHoraFimOperacao))
            {
                boletimParada.DataHoraFimOperacao = DateTime.Parse(input.DataHoraFimOperacao, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrWhiteSpace(input.DataOperacao))
            {
                boletimParada.DataOperacao = DateTime.Parse(input.DataOperacao, CultureInfo.InvariantCulture);
            }

            // When the entity has no equipment code, the model keeps whatever CodigoEquipamento it
            // was built with.
            if (input.CodigoEquipamento.HasValue)
                boletimParada.CodigoEquipamento = input.CodigoEquipamento;


            return boletimParada;
        }

        /// <summary>
        /// Each date is written only when it has a value, so absent dates leave the entity's text
        /// fields at their defaults.
        /// </summary>
        public BoletimParadaEntity POCOToEntity(BoletimParada input)
        {
            BoletimParadaEntity boletimParada = new BoletimParadaEntity()
            {
                Codigo = input.Codigo,
                FlagHorimetroQuebrado = input.FlagHorimetroQuebrado,
                NumHorimetroFim = input.NumHorimetroFim,
                NumHorimetroIni = input.NumHorimetroIni,
                CodigoBoletimColheitaOperacao = input.CodigoBoletimColheitaOperacao,
                CodigoFuncionarioDigitador = input.CodigoFuncionarioDigitador,
                CodigoFuncionarioOperador = input.CodigoFuncionarioOperador,
                QtdDuracao = input.QtdDuracao,
                CodigoUnidade = input.CodigoUnidade,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                CodigoAssocEquipamento = input.CodigoAssocEquipamento,
                CodigoAssocParada = input.CodigoAssocParada,
                CdParada = input.CodigoParada,
                FoiEnviadoParaOServidor = input.FoiEnviadoParaOServidor
            };


            // The fixed pattern keeps whole seconds, so sub-second parts of the time are lost on a
            // write and read round trip.
            if (input.DataHoraFimOperacao.HasValue)
                boletimParada.DataHoraFimOperacao = input.DataHoraFimOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            if (input.DataOperacao.HasValue)
                boletimParada.DataOperacao = input.DataOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            // ObjEquipamento takes precedence over CodigoEquipamento. If both are set and differ,
            // the object's code is written. If neither is set, the entity field is left untouched.
            if (input.ObjEquipamento != null)
                boletimParada.CodigoEquipamento = input.ObjEquipamento.CodigoEquipamento;
            else if (input.CodigoEquipamento.HasValue)
                boletimParada.CodigoEquipamento = input.CodigoEquipamento;

            if (input.DataHoraIniOperacao.HasValue)
                boletimParada.DataHoraIniOperacao = input.DataHoraIniOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);


            return boletimParada;
        }
    }
}

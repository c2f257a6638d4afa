/*
 * Converts scheduled operations between the stored entity and the model, copying the same nineteen
 * fields both ways and treating two fields specially. The mechanised flag goes from stored text to
 * a nullable enum and back through a matched pair of extension helpers, and the planned date goes
 * through invariant text in the fixed "yyyy-MM-dd HH:mm:ss" pattern. Each method builds a new
 * object from its input and keeps no state, so a read followed by a write gives back the same
 * fields apart from sub-second time.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using System.Globalization;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    /// <summary>
    /// Converts scheduled operations, mapping the mechanised flag through enum helpers and the
    /// planned date through invariant text.
    /// </summary>
    public class OperacaoProgramadaConverter : IConverter<OperacaoProgramada, OperacaoProgramadaEntity>
    {
        /// <summary>
        /// A null input throws on the first field read; otherwise each copied field is taken as it
        /// is, with no checks on its value.
        /// </summary>
        public OperacaoProgramada EntityToPOCO(OperacaoProgramadaEntity input)
        {
            OperacaoProgramada operProg = new OperacaoProgramada()
            {
                Atividade = input.Atividade,
                Codigo = input.Codigo,
                CodigoFornecedor = input.CodigoFornecedor,
                CodigoOS = input.CodigoOS,
                CodigoUsuarioResponsavel = input.CodigoUsuarioResponsavel,
                DescricaoOS = input.DescricaoOS,
                DescricaoOperacao = input.DescricaoOperacao,
                ProducaoPrevista = input.ProducaoPrevista,
                ProducaoRealizada = input.ProducaoRealizada,
                Projeto = input.Projeto,
                Regiao = input.Regiao,
                Talhao = input.Talhao,
                UsuarioResponsavel = input.UsuarioResponsavel,
                TipAtividade = input.TipAtividade,
                VlrVolumeArvore = input.VlrVolumeArvore,
                CodigoUnidade = input.CodigoUnidade,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                FlagCtoOperacao = input.FlagCtoOperacao,
                FlagApontaToras = input.FlagApontaToras
            };

            // GetEnumValue turns the stored flag text into the enum; only a non-null value is
            // converted, so null stays unset.
            if (input.FlagMecanizado != null)
            {
                // Empty text is not filtered here, unlike DataPrevista below, so it reaches
                // GetEnumValue as it is.
                operProg.FlagMecanizado = input.FlagMecanizado.GetEnumValue();
            }

            // Blank or whitespace text leaves DataPrevista null; text that is not a valid date
            // makes DateTime.Parse throw and ends the whole conversion.
            if (!string.IsNullOrWhiteSpace(input.DataPrevista))
            {
                operProg.DataPrevista = DateTime.Parse(input.DataPrevista, CultureInfo.InvariantCulture);
            }

            return operProg;
        }
        public OperacaoProgramadaEntity POCOToEntity(OperacaoProgramada input)
        {
            // The field list matches EntityToPOCO one for one, so a field added to one method must
            // be added to the other or it is lost on the round trip.
            OperacaoProgramadaEntity operProg = new OperacaoProgramadaEntity()
            {
                Atividade = input.Atividade,
                Codigo = input.Codigo,
                CodigoFornecedor = input.CodigoFornecedor,
                CodigoOS = input.CodigoOS,
                CodigoUsuarioResponsavel = input.CodigoUsuarioResponsavel,
                DescricaoOS = input.DescricaoOS,
                DescricaoOperacao = input.DescricaoOperacao,
                ProducaoPrevista = input.ProducaoPrevista,
                ProducaoRealizada = input.ProducaoRealizada,
                Projeto = input.Projeto,
                Regiao = input.Regiao,
                Talhao = input.Talhao,
                UsuarioResponsavel = input.UsuarioResponsavel,
                TipAtividade = input.TipAtividade,
                VlrVolumeArvore = input.VlrVolumeArvore,
                CodigoUnidade = input.CodigoUnidade,
                CodigoUnidadeGestao = input.CodigoUnidadeGestao,
                FlagCtoOperacao = input.FlagCtoOperacao,
                FlagApontaToras = input.FlagApontaToras
            };

            // GetStringValue writes the enum back as text, the reverse of GetEnumValue on reading.
            if (input.FlagMecanizado.HasValue)
            {
                // A null flag leaves the entity's FlagMecanizado at its default value.
                operProg.FlagMecanizado = input.FlagMecanizado.Value.GetStringValue();
            }

            // Stored as "yyyy-MM-dd HH:mm:ss", so any fraction of a second is lost on the round
            // trip.
            if (input.DataPrevista.HasValue)
            {
                // For example 2015-11-20 07:05:00.900 is written as "2015-11-20 07:05:00" and
                // reads back as 07:05:00.
                operProg.DataPrevista = input.DataPrevista.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return operProg;
        }

    }
}

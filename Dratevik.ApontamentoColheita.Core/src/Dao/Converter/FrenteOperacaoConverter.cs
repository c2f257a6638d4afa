/*
 * Maps FrenteOperacao to and from its entity by copying six fields with identical names and no
 * conversion. The two flags and TipRegraCalculoDuracao pass through unchanged, so any meaning they
 * carry is decided by the code that reads them.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class FrenteOperacaoConverter : IConverter<FrenteOperacao, FrenteOperacaoEntity>
    {
        /// <summary>
        /// Builds a fresh model object on each call. No field is validated or defaulted here.
        /// </summary>
        public FrenteOperacao EntityToPOCO(FrenteOperacaoEntity input)
        {
            FrenteOperacao frenteOperacao = new FrenteOperacao()
            {
                Codigo = input.Codigo,
                Descricao = input.Descricao,
                CodigoFornecedor = input.CodigoFornecedor,
                FlagIgnorarConsistencias = input.FlagIgnorarConsistencias,
                TipRegraCalculoDuracao = input.TipRegraCalculoDuracao,
                FlagOperadorObrigatorio = input.FlagOperadorObrigatorio
            };

            return frenteOperacao;
        }
        /// <summary>
        /// Mirrors EntityToPOCO field for field, so a round trip returns the same values.
        /// </summary>
        public FrenteOperacaoEntity POCOToEntity(FrenteOperacao input)
        {
            FrenteOperacaoEntity frenteOperacao = new FrenteOperacaoEntity()
            {
                Codigo = input.Codigo,
                Descricao = input.Descricao,
                CodigoFornecedor = input.CodigoFornecedor,
                FlagIgnorarConsistencias = input.FlagIgnorarConsistencias,
                TipRegraCalculoDuracao = input.TipRegraCalculoDuracao,
                FlagOperadorObrigatorio = input.FlagOperadorObrigatorio
            };

            return frenteOperacao;
        }
    }
}

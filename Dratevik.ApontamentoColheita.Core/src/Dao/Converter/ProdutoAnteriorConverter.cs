/*
 * Copies Codigo, CodigoOperacaoProgramadaCol, CodigoFornecedor, CodigoOperacao and Descricao
 * between ProdutoAnterior and its entity unchanged in both directions. This is the same shape as
 * the FornecedorAnterior and OperacaoAnterior converters, plus two extra codes.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class ProdutoAnteriorConverter : IConverter<ProdutoAnterior, ProdutoAnteriorEntity>
    {
        public ProdutoAnterior EntityToPOCO(ProdutoAnteriorEntity input)
        {
            return new ProdutoAnterior()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                CodigoFornecedor = input.CodigoFornecedor,
                CodigoOperacao = input.CodigoOperacao,
                Descricao = input.Descricao
            };

        }

        /// <summary>
        /// Builds a new entity from the five model fields. The input object is only read.
        /// </summary>
        public ProdutoAnteriorEntity POCOToEntity(ProdutoAnterior input)
        {
            return new ProdutoAnteriorEntity()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                CodigoFornecedor = input.CodigoFornecedor,
                CodigoOperacao = input.CodigoOperacao,
                Descricao = input.Descricao
            };
        }
    }
}

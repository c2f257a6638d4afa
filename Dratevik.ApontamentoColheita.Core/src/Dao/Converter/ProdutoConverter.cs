/*
 * Maps products between entity and model by copying code, scheduled-operation code and description
 * unchanged in each direction, with no parsing or lookups, so a round trip returns equal field
 * values.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;
using System;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    /// <summary>
    /// Copies product fields one to one; CodigoOperacaoProgCol has the same name on both sides.
    /// </summary>
    class ProdutoConverter : IConverter<Produto, ProdutoEntity>
    {
        /// <summary>
        /// A null input throws on the first field read; nothing is validated or defaulted.
        /// </summary>
        public Produto EntityToPOCO(ProdutoEntity input)
        {
            Produto produto = new Produto()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgCol = input.CodigoOperacaoProgCol,
                Descricao = input.Descricao
            };

            return produto;
        }

        public ProdutoEntity POCOToEntity(Produto input)
        {
            ProdutoEntity produto = new ProdutoEntity()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgCol = input.CodigoOperacaoProgCol,
                Descricao = input.Descricao
            };

            return produto;
        }
    }
}

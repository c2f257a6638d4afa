/*
 * Copies Codigo, CodigoOperacaoProgramadaCol and Descricao between FornecedorAnterior and its
 * entity unchanged, so each direction is the exact inverse of the other.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao.Converter;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    public class FornecedorAnteriorConverter : IConverter<FornecedorAnterior, FornecedorAnteriorEntity>
    {

        public FornecedorAnterior EntityToPOCO(FornecedorAnteriorEntity input)
        {
            return new FornecedorAnterior()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                Descricao = input.Descricao
            };
        }

        /// <summary>
        /// Builds a new entity from the same three fields. The input is only read, and the result
        /// shares no object with it apart from the Descricao reference.
        /// </summary>
        public FornecedorAnteriorEntity POCOToEntity(FornecedorAnterior input)
        {

            return new FornecedorAnteriorEntity()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                Descricao = input.Descricao
            };
        }
    }
}

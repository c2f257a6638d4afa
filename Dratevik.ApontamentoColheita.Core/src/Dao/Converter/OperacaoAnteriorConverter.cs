/*
 * Copies Codigo, CodigoOperacaoProgramadaCol and Descricao between OperacaoAnterior and its entity
 * unchanged. The class has no access modifier, so it is internal and usable only inside this
 * assembly.
 */
using System;
using Dratevik.MobileFramework.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.Dao.Converter
{
    class OperacaoAnteriorConverter : IConverter<OperacaoAnterior, OperacaoAnteriorEntity>
    {
        public OperacaoAnterior EntityToPOCO(OperacaoAnteriorEntity input)
        {
            OperacaoAnterior operacaoAnterior = new OperacaoAnterior()
            {

                Codigo = input.Codigo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                Descricao = input.Descricao
            };

            return operacaoAnterior;
        }

        /// <summary>
        /// Writes the same three fields read by EntityToPOCO, so the two methods are exact
        /// inverses.
        /// </summary>
        public OperacaoAnteriorEntity POCOToEntity(OperacaoAnterior input)
        {

            OperacaoAnteriorEntity operacaoAnterior = new OperacaoAnteriorEntity()
            {
                Codigo = input.Codigo,
                CodigoOperacaoProgramadaCol = input.CodigoOperacaoProgramadaCol,
                Descricao = input.Descricao
            };

            return operacaoAnterior;
        }
    }
}

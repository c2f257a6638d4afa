/*
 * Loads OperacaoAnterior records through OperacaoAnteriorDao and adds a query for the records
 * linked to a programmed operation code.
 */
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Service;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class OperacaoAnteriorService : BaseService<OperacaoAnterior, OperacaoAnteriorEntity>
    {
        public OperacaoAnteriorService() : base()
        {
            _dao = new OperacaoAnteriorDao();
        }

        /// <summary>
        /// The code is forwarded unchanged to ListaPorOperProgramada, and the DAO's list is
        /// returned without further filtering.
        /// </summary>
        public IList<OperacaoAnterior> ListaPorOperacaoProgramada(int CodigoOperacaoProgramadaCol)
        {
            return ((OperacaoAnteriorDao)_dao).ListaPorOperProgramada(CodigoOperacaoProgramadaCol);
        }
    }
}

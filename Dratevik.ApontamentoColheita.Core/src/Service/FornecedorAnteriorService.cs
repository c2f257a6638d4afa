/*
 * Loads FornecedorAnterior records through FornecedorAnteriorDao. On top of the base service
 * operations, it adds one query returning the records tied to a programmed operation code.
 */
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Service;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class FornecedorAnteriorService : BaseService<FornecedorAnterior, FornecedorAnteriorEntity>
    {
        public FornecedorAnteriorService() : base() 
        {
            _dao = new FornecedorAnteriorDao(); 
        }

        /// <summary>
        /// The code is passed unchanged to the DAO's ListaPorOperProgramada.
        /// </summary>
        public IList<FornecedorAnterior> ListaPorOperacaoProgramada(int CodigoOperacaoProgramadaCol)
        {
            return ((FornecedorAnteriorDao)_dao).ListaPorOperProgramada(CodigoOperacaoProgramadaCol);
        }
    }
}

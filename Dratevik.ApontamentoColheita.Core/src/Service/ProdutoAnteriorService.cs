/*
 * Service for previous products: the constructor wires ProdutoAnteriorDao, and Listar casts _dao
 * back to it to list by scheduled operation code and previous supplier code.
 */
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
	public class ProdutoAnteriorService : BaseService<ProdutoAnterior, ProdutoAnteriorEntity>
	{
		public ProdutoAnteriorService ()
		{
			_dao = new ProdutoAnteriorDao ();
		}

		public IList<ProdutoAnterior> Listar (int CodigoOperacaoProgramadaCol, int CodigoFornecedorAnterior)
		{
			return ((ProdutoAnteriorDao)_dao).Listar (CodigoOperacaoProgramadaCol, CodigoFornecedorAnterior);
		}
	}
}

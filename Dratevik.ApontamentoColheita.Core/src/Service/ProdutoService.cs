/*
 * Service for products, declared without a modifier and therefore internal to its assembly; Listar
 * casts _dao back to ProdutoDao to list the products of one scheduled operation.
 */
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    class ProdutoService:BaseService<Produto,ProdutoEntity>
    {
        public ProdutoService()
        {
            _dao = new ProdutoDao();
        }

        public IList<Produto> Listar(int codigoOperacaoProgramada)
        {
            return ((ProdutoDao)_dao).Listar(codigoOperacaoProgramada);
        }
    }
}

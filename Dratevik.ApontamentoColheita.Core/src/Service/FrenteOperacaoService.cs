/*
 * Reads operating fronts through FrenteOperacaoDao, either filtered by a supplier code or limited
 * to the fronts of the logged-in user. Both queries are handed straight to the DAO.
 */
using System.Collections.Generic;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.MobileFramework.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class FrenteOperacaoService : BaseService<FrenteOperacao, FrenteOperacaoEntity>
    {
        public FrenteOperacaoService() : base()
        {
            _dao = new FrenteOperacaoDao();
        }

        /// <summary>
        /// codigoFornecedor is nullable and is passed on as is, so the DAO decides what a null code
        /// selects.
        /// </summary>
        public IList<FrenteOperacao> Listar(int? codigoFornecedor)
        {
            return ((FrenteOperacaoDao)_dao).Listar(codigoFornecedor);
        }

        public IList<FrenteOperacao> ListaFrentesDoUsuarioLogado()
        {
            return ((FrenteOperacaoDao)_dao).ListaFrentesOperacaoDoUsuarioLogado();
        }
    }
}

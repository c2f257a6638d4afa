/*
 * Lists the employees of an operating front for a given operation date through FuncionarioDao. The
 * class has no access modifier, so it is internal and reachable only inside this assembly.
 */
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Service;
using System;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    class FuncionarioService : BaseService<Funcionario, FuncionarioEntity>
    {
        public FuncionarioService() : base()
        {
            _dao = new FuncionarioDao();
        }

        /// <summary>
        /// Both arguments go unchanged to the DAO query.
        /// </summary>
        public IList<Funcionario> ListaPorCodigoFrenteOperacao(int codigoFrenteOperacao, DateTime dataOperacao)
        {
            return ((FuncionarioDao)_dao).ListaPorCodigoFrenteOperacao(codigoFrenteOperacao, dataOperacao);
        }
    }
}

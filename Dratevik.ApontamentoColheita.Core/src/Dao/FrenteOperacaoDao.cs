/*
 * Lists operation fronts from the local SQLite database by supplier code, converting each row with
 * the converter set in the constructor. For the signed-in user, the chain reads the session user,
 * asks FuncionarioDao for that employee's supplier code, and then queries fronts with that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class FrenteOperacaoDao : BaseDao<FrenteOperacao, FrenteOperacaoEntity>
    {
        public FrenteOperacaoDao()
        {
            _converter = new FrenteOperacaoConverter();
        }

        /// <summary>
        /// Only fronts whose CodigoFornecedor equals the given code are returned. A supplier with
        /// no fronts gives an empty list, and any error is rethrown to the caller.
        /// </summary>
        public IList<FrenteOperacao> Listar(int? codigoFornecedor)
        {
            var listaFrenteOperacaos = new List<FrenteOperacao>();
            try
            {
                using (var cnn = new SQLiteConnection(_pathSQLite))
                {
                    var entities = cnn.Table<FrenteOperacaoEntity>().Where(o => o.CodigoFornecedor.Equals(codigoFornecedor));
                    foreach (var frenteOperacaoEntity in entities)
                    {
                        listaFrenteOperacaos.Add(_converter.EntityToPOCO(frenteOperacaoEntity));
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return listaFrenteOperacaos;
        }

        /// <summary>
        /// Fronts of the supplier that the signed-in user's employee works for; empty when the
        /// employee or its front is not found.
        /// </summary>
        public IList<FrenteOperacao> ListaFrentesOperacaoDoUsuarioLogado()
        {
            // The user comes from shared static session state, so someone must be signed in before
            // this is called, or reading CodigoFuncionario fails.
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            // The employee's supplier code goes straight into Listar as the filter, so only that
            // supplier's fronts come back.
            return Listar(new FuncionarioDao().BuscaCodigoFornecedor(usuarioLogado.CodigoFuncionario));
        }
    }
}

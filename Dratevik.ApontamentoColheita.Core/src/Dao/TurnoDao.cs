/*
 * Reads shifts (Turno) for a supplier from SQLite and converts each TurnoEntity through
 * TurnoConverter. ListaTurnosDoUsuarioLogado takes the employee code of the user in the session,
 * has FuncionarioDao look up that employee's supplier code, and passes that code to Listar.
 */
using System;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class TurnoDao : BaseDao<Turno, TurnoEntity>
    {
        public TurnoDao()
        {
            _converter = new TurnoConverter();
        }

        /// <summary>
        /// The supplier code arrives as a nullable int, as ListaTurnosDoUsuarioLogado passes it in
        /// from BuscaCodigoFornecedor; when no shift matches, the result is an empty list.
        /// </summary>
        public IList<Turno> Listar(int? codigoFornecedor)
        {
            var retorno = new List<Turno>();

            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    var query = conn.Table<TurnoEntity>()
                        .Where(o => o.CodigoFornecedor.Equals(codigoFornecedor));

                    foreach (var entity in query)
                    {
                        retorno.Add(_converter.EntityToPOCO(entity));
                    }
                }
            }
            catch (Exception x)
            {
                throw x;
            }

            return retorno;
        }

        /// <summary>
        /// Shifts of the supplier that the signed-in user's employee works for; empty when the
        /// employee or its front is not found.
        /// </summary>
        public IList<Turno> ListaTurnosDoUsuarioLogado()
        {
            // The user is read from the static session, so one must have been stored there at
            // login; a null session user fails when CodigoFuncionario is read on the next line.
            var usuarioLogado = SessaoUsuario<Usuario>.Usuario;
            return Listar(new FuncionarioDao().BuscaCodigoFornecedor(usuarioLogado.CodigoFuncionario));
        }
    }
}

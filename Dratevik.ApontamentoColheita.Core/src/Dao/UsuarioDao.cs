/*
 * Handles the users table in SQLite: it can wipe the table, list the raw rows, or look a user up
 * either by login and password or by employee code. Lookups convert the matching UsuarioEntity
 * into a Usuario through UsuarioConverter and return null when nothing matches, while getUsuarios
 * returns the entities unconverted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
	public class UsuarioDao : BaseDao<Usuario, UsuarioEntity>
	{
		public UsuarioDao() 
		{
			_converter = new UsuarioConverter ();
		}

        public void ReiniciaTabela()
        {
            using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
            {
                // Dropping and then creating leaves an empty table with the current UsuarioEntity
                // schema; any users stored before are lost.
                conn.DropTable<UsuarioEntity>();
                conn.CreateTable<UsuarioEntity>();
            }
        }

        public List<UsuarioEntity> getUsuarios()
        {
            List<UsuarioEntity> retorno;

            using (var conn = new SQLite.SQLiteConnection(_pathSQLite))
            {
                retorno = conn.Table<UsuarioEntity>().ToList();
            }
            return retorno;
        }

        public Usuario BuscaPorUsuarioSenha(string usuario, string senha)
        {
            using (var conn = new SQLite.SQLiteConnection(_pathSQLite))
            {
                var query = conn.Table<UsuarioEntity>();
                // Both the login and the password are compared against the stored values in the
                // query, so a row must match on both to be found.
                var usuarios = (
                    from user in query
                    where user.Login.Equals(usuario) && user.Senha.Equals(senha)
                    select user).ToList();

                // With several matching rows only the first is returned; with none the result is
                // null, which callers must check.
                if (usuarios.Count > 0)
                {
                    var retorno = usuarios[0];
                    return _converter.EntityToPOCO(retorno);
                }
                else
                {
                    return null;
                }
            }
        }

        public Usuario BuscaPorCodigoFuncionario(int codigoFuncionario)
        {
            Usuario retorno = null;
            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    var query = conn.Table<UsuarioEntity>().Where(u => u.CodigoFuncionario.Equals(codigoFuncionario));

                    // Count and First run as two separate queries; when the count is zero the
                    // method keeps its null result.
                    if (query.Count() > 0)
                    {
                        retorno = _converter.EntityToPOCO(query.First());
                    }
                }
            }catch(Exception x)
            {
                throw x;
            }

            return retorno;
        }
	}
}

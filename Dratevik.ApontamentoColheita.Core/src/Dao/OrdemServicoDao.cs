/*
 * Keeps the service orders in a SQLite database whose path is read once, in the constructor, from
 * ControleArquivoBancoOS.Instance.Path. The constructor makes sure the OrdemServico table exists,
 * Salvar replaces the whole table with the given list, and Listar reads every stored row back.
 * Each method opens its own connection and disposes it before returning.
 */
using Dratevik.MobileFramework.Core.Dao;
using System;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using System.Linq;
using SQLite;

namespace 	Dratevik.ApontamentoColheita.Core.Dao
{
	public class OrdemServicoDao
	{
		private string _path;

		public OrdemServicoDao ()
		{	
			_path = ControleArquivoBancoOS.Instance.Path;

			try {
				using (var conn = new SQLite.SQLiteConnection (_path,true)) {
					conn.CreateTable<OrdemServico>(); //inclusao da OS
				}
			}catch(Exception e){
				throw e;
			}
        }

        public void Salvar(IList<OrdemServico> ordensServico)
        {
            try
            {
                using (var conn = new SQLite.SQLiteConnection(_path, true))
                {   
                    // One transaction, so a failed insert keeps the orders stored before.
                    conn.RunInTransaction(() =>
                    {
                        // Dropping and recreating empties the table, so Salvar replaces the stored
                        // orders rather than merging with them; an empty list leaves no orders
                        // stored.
                        conn.DropTable<OrdemServico>();//excluindo OS
                        conn.CreateTable<OrdemServico>();//inclusao da OS
                        conn.InsertAll(ordensServico,true);
                    });
                }
            }catch(Exception e)
            {
                throw e;
            }
        }

        public IList<OrdemServico> Listar()
        {
            List<OrdemServico> retorno = null;

            try
            {
                using (var conn = new SQLite.SQLiteConnection(_path, true))
                {
                    // ToList runs the query while the connection is still open, so the returned
                    // list stays usable after the connection is disposed.
                    retorno = conn.Table<OrdemServico>().ToList();
                }

                return retorno;
            }catch(Exception e)
            {
                throw e;
            }

        }
    }
}

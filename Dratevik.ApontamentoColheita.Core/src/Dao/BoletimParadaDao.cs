/*
 * Reads stoppage bulletins from the local SQLite database. Each call opens its own connection, and
 * rows are mapped to models with the converter set in the constructor. The two listing methods
 * filter BoletimParada rows, while the open-bulletin lookup reads the BoletimColheita table
 * instead. Depending on the method, callers get null, an empty list or a single object, so each
 * result needs its own check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class BoletimParadaDao : BaseDao<BoletimParada, BoletimParadaEntity>
    {
        public BoletimParadaDao()
        {
            _converter = new BoletimParadaConverter();
        }

        public override IList<BoletimParada> Listar()
        {
            var list = new List<BoletimParada>();

            using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
            {
                // Only rows that carry a stop code are returned. An empty table or no coded rows
                // gives an empty list.
                var query = conn.Table<BoletimParadaEntity>().Where(b => b.CdParada != null); // select * from BoletimParada where CdParada is not null

                foreach (var item in query)
                {
                    list.Add(_converter.EntityToPOCO(item));
                }
            }

            return list;
        }

        public BoletimParada BuscaBoletimAberto(int codigoFuncionarioOperador, int codigoBoletimPai)
        {
            BoletimParada boletimParada = null;
            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    // A row counts as open while DataHoraFimOperacao is null, and it must also
                    // match both the parent bulletin code and the operator.
                    var query = conn.Table<BoletimColheitaEntity>().Where(
                        b => b.CodigoBoletimColheitaOperacao != null &&
                            b.CodigoBoletimColheitaOperacao == codigoBoletimPai &&
                            b.DataHoraFimOperacao == null &&
                            b.CodigoFuncionarioOperador == codigoFuncionarioOperador); // Select * from BoletimColheita where codigoBoletimColheitaOperacao = '' and dataHoraFimOperacao is null and codigoFuncionarioOperador = '' 

                    // Count and First each run the query against the database. When several open
                    // rows match, only the first one is converted. When none match, the method
                    // returns null.
                    if (query.Count() > 0)
                    {
                        var entity = query.First();
                        boletimParada = _converter.EntityToPOCO(entity);
                    }


                }

                return boletimParada;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        
        public IList<BoletimParada> ListaPorCodigoBoletimColheita(int codigoBoletimColheita) 
        {
            List<BoletimParada> list = null;
            using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
            {
                var query = conn.Table<BoletimParadaEntity>().Where(b => b.CodigoBoletimColheitaOperacao == codigoBoletimColheita);// select * from BoletimParada where codigoBoletimColheitaOperacao = codigoBoletimColheita
                // Unlike Listar, this method leaves the list null when no row matches, so callers
                // must test for null rather than for an empty list.
                if (query.Count() > 0)
                {
                    list = new List<BoletimParada>();
                    foreach (var item in query)
                    {
                        list.Add(_converter.EntityToPOCO(item));
                    }
                }

            }
            return list;
        }
    }
}

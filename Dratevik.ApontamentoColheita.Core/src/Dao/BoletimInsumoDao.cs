/*
 * Reads BoletimInsumo records from the local SQLite database and turns each stored row into a
 * model object through the converter that the constructor installs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    class BoletimInsumoDao : BaseDao<BoletimInsumo, BoletimInsumoEntity>
    {
        public BoletimInsumoDao()
        {
            // Every query in this class uses this converter to map entities to models, so it must
            // be set before any list call runs.
            _converter = new BoletimInsumoConverter();
        }

        public IList<BoletimInsumo> ListaPorCodigoBoletimParada(int codigoBoletimParada)
        {
            var list = new List<BoletimInsumo>();
            try
            {
                using (var conn = new SQLiteConnection(_pathSQLite, true))
                {
                    // The filter is on the CodigoBoletimColheita column, matched against the
                    // codigoBoletimParada argument. When nothing matches, the result is an empty
                    // list, never null.
                    var query = conn.Table<BoletimInsumoEntity>().Where(b => b.CodigoBoletimColheita == codigoBoletimParada);
                    foreach (var item in query)
                    {
                        list.Add(_converter.EntityToPOCO(item));
                    }
                }

                return list;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}

using System;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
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

        public IList<Turno> Listar(int? codigoFornecedor)
        {
            var retorno = new List<Turno>();

            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    var query = conn.Table<TurnoEntity>()
                        .Where(o => o.CodigoFornecedor.Equals((object)codigoFornecedor));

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
    }
}

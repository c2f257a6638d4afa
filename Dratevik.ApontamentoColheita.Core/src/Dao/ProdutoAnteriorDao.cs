/*
 * Lists the previous products (ProdutoAnterior) recorded for one programmed operation and
 * supplier, converting each ProdutoAnteriorEntity row with ProdutoAnteriorConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
	public class ProdutoAnteriorDao  : BaseDao<ProdutoAnterior, ProdutoAnteriorEntity>
    {
        public ProdutoAnteriorDao()
        {
            _converter = new ProdutoAnteriorConverter();
        }

        public IList<ProdutoAnterior> Listar(int CodigoOperacaoProgramadaCol, int CodigoFornecedorAnterior)
        {
            var retorno = new List<ProdutoAnterior>();

            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    // A row is kept only when both codes match; the supplier argument is compared
                    // with the entity's CodigoFornecedor.
                    var query = conn.Table<ProdutoAnteriorEntity>().Where(o => o.CodigoOperacaoProgramadaCol.Equals(CodigoOperacaoProgramadaCol) && o.CodigoFornecedor.Equals(CodigoFornecedorAnterior));

                    foreach (var entity in query)
                    {
                        retorno.Add(_converter.EntityToPOCO(entity));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Exceptions are caught and dropped above, so after a failure this returns the rows
            // converted before it, possibly none, and callers cannot tell that apart from an empty
            // result.
            return retorno;
        }
    }
}

/*
 * Lists the products (Produto) tied to one programmed operation by filtering ProdutoEntity rows on
 * CodigoOperacaoProgCol and converting each row with ProdutoConverter.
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
    /// <summary>
    /// Declared without an access modifier, so the class is internal and only code in this assembly
    /// can use it.
    /// </summary>
    class ProdutoDao : BaseDao<Produto, ProdutoEntity>
    {
        public ProdutoDao()
        {
            _converter = new ProdutoConverter();
        }

        public IList<Produto> Listar(int codigoOperacaoProgramada)
        {
            var retorno = new List<Produto>();

            try
            {
                using (var conn = new SQLite.SQLiteConnection(_pathSQLite, true))
                {
                    var query = conn.Table<ProdutoEntity>().Where(o => o.CodigoOperacaoProgCol.Equals(codigoOperacaoProgramada));

                    foreach(var entity in query)
                    {
                        retorno.Add(_converter.EntityToPOCO(entity));
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }

            // Returns an empty list, not null, when no product belongs to the operation.
            return retorno;
        }
    }
}

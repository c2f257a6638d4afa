/*
 * Lists the previous-operation rows tied to one scheduled operation code from the local SQLite
 * database. Each row is converted to a POCO through the converter set in the constructor.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Dao;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    /// <summary>
    /// DAO referente a Operaçao Anterior
    /// </summary>
    public class OperacaoAnteriorDao : BaseDao<OperacaoAnterior, OperacaoAnteriorEntity>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public OperacaoAnteriorDao()
        {
            this._converter = new OperacaoAnteriorConverter();
        }

        public IList<OperacaoAnterior> ListaPorOperProgramada(int CodigoOperacaoProgramadaCol)
        {
            List<OperacaoAnterior> results = new List<OperacaoAnterior>();
            try
            {
                using (var conn = new SQLiteConnection(_pathSQLite, true))
                {
                    // The filter runs in the query on CodigoOperacaoProgramadaCol, so no match
                    // gives an empty list.
                    var operacoes = conn.Table<OperacaoAnteriorEntity>().Where(o => o.CodigoOperacaoProgramadaCol.Equals(CodigoOperacaoProgramadaCol));
                    foreach (OperacaoAnteriorEntity operacao in operacoes)
                    {
                        results.Add(this._converter.EntityToPOCO(operacao));
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // Any exception is caught without being rethrown, so the caller receives whatever
            // entities were converted before it, possibly an empty list.
            return results;
        }

    }
}

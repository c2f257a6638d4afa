/*
 * Loads the previous suppliers tied to one scheduled harvest operation from the local SQLite
 * database. It converts each row to a FornecedorAnterior POCO with the converter set in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Dao;
using MoreLinq;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
    public class FornecedorAnteriorDao : BaseDao<FornecedorAnterior, FornecedorAnteriorEntity>
    {
        public FornecedorAnteriorDao()
        {
            _converter = new FornecedorAnteriorConverter();
        }

        /// <summary>
        /// Any exception, including one from opening the connection, is swallowed. The caller then
        /// gets whatever was converted before the failure, which may be an empty or partial list,
        /// and cannot tell it from an operation with no previous suppliers.
        /// </summary>
        public IList<FornecedorAnterior> ListaPorOperProgramada(int CodigoOperacaoProgramadaCol)
        {
            var listaFornecedores = new List<FornecedorAnterior>();
            try
            {
                using (var cnn = new SQLiteConnection(_pathSQLite))
                {
                    var entities = cnn.Table<FornecedorAnteriorEntity>().Where(o => o.CodigoOperacaoProgramadaCol.Equals(CodigoOperacaoProgramadaCol));
                    foreach (var fornecedorAntEntity in entities)
                    {
                        listaFornecedores.Add(_converter.EntityToPOCO(fornecedorAntEntity));
                    }
                }
            }
            catch (Exception)
            {
                
            }

            return listaFornecedores;
        }
    }
}

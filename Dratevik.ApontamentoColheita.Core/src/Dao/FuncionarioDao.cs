/*
 * Reads employee rows from the local SQLite database and returns them as POCOs through the
 * converter set in the constructor. Each method opens and disposes its own connection to the
 * base-class database path. Listing filters by operation front in the query and then by validity
 * date in memory. The supplier lookup goes from employee to front to the front's supplier code.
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
    /// DAO referente ao Funcionario
    /// </summary>
    public class FuncionarioDao : BaseDao<Funcionario, FuncionarioEntity>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public FuncionarioDao()
        {
            // ListaPorCodigoFrenteOperacao converts every entity with this converter, so it must
            // be set before that method runs.
            this._converter = new FuncionarioConverter();
        }

        public IList<Funcionario> ListaPorCodigoFrenteOperacao(int codigoFrenteOperacao, DateTime dataOperacao)
        {
            List<Funcionario> results = new List<Funcionario>();
            try
            {
                using (var conn = new SQLiteConnection(_pathSQLite, true))
                {
                    // The query selects only by front. After conversion, the list is narrowed in
                    // memory to employees valid on dataOperacao, inclusive at both ends, and a
                    // missing DataFim means open-ended. For example, start day 1 and end day 10
                    // keep days 1 to 10 and drop day 11.
                    var funcionarios = conn.Table<FuncionarioEntity>().Where(f => f.CodigoFrenteOperacao.Equals(codigoFrenteOperacao));
                    foreach (FuncionarioEntity funcionario in funcionarios)
                    {
                        results.Add(this._converter.EntityToPOCO(funcionario));
                    }

                    // CODIGO FEITO PARA USAR DATA ENTRE INICIO E FIM
                    results = results.Where(f => DateTime.Compare(dataOperacao, f.DataInicio.Value) >= 0 && (!f.DataFim.HasValue || (f.DataFim.HasValue && DateTime.Compare(dataOperacao, f.DataFim.Value) <= 0))).ToList();

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return results;
        }

        public int? BuscaCodigoFornecedor(int codigoFuncionario)
        {
            int? codigoFornecedor = null;
            using (var conn = new SQLiteConnection(_pathSQLite, true))
            {
                var funcionarioEntity = conn.Table<FuncionarioEntity>().Where(f => f.Codigo == codigoFuncionario).FirstOrDefault();

                // Null is returned when no employee has this code; otherwise the front's supplier
                // is read on the same connection.
                if (funcionarioEntity != null)
                {
                    //Busco codigofornecedor
                    codigoFornecedor = conn.Table<FrenteOperacaoEntity>().Where(frente => frente.Codigo == funcionarioEntity.CodigoFrenteOperacao).Select(d => d.CodigoFornecedor).FirstOrDefault();
                }
            }
            return codigoFornecedor;
        }
    }   
}

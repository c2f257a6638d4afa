/*
 * Persists harvest bulletins (BoletimColheita) in a local SQLite database and serves the queries
 * the app needs: lookups by scheduled operation, operator or equipment, the pending-upload
 * workflow, importing bulletins from a second database file, and grouped listings for display.
 * Each public method opens its own short-lived SQLiteConnection on _pathSQLite with
 * storeDateTimeAsTicks set, reads or writes BoletimColheitaEntity rows, and turns them into
 * BoletimColheita objects through the shared _converter. The upload flow runs in order: count or
 * list rows whose FoiEnviadoParaOServidor is false, update their device reference, then flag them
 * all as sent. The grouped listings load whole tables, join them in memory, and most of them build
 * AgrupamentoBoletinsColheita lists through ListaAgrupados.
 */
using Dratevik.ApontamentoColheita.Core.Dao.Converter;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Dao;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Platform;

namespace Dratevik.ApontamentoColheita.Core.Dao
{
	/// <summary>
	/// Pairs the BoletimColheita model with the BoletimColheitaEntity table row; _converter and
	/// _pathSQLite are used by every method below but are not declared in this class.
	/// </summary>
	public class BoletimColheitaDao : BaseDao<BoletimColheita, BoletimColheitaEntity>
	{
		public BoletimColheitaDao()
		{
			// Every EntityToPOCO call in this class goes through this converter instance, except
			// ListaPorCodigoOperacaoProgramada and ListaAgrupadosPorTalhao, which create their
			// own.
			this._converter = new BoletimColheitaConverter();
		}

        /// <summary>
        /// Returns every bulletin whose CodigoOperacaoProgramadaCol equals the given code, filtered
        /// in SQL. It returns an empty list, never null, when nothing matches.
        /// </summary>
        public IList<BoletimColheita> BuscaPorOperacaoProgramada(int codigoOperacaoProgramada)
        {
            List<BoletimColheita> boletins = new List<BoletimColheita>();

            lock (this)
            {
                //fazer lock pois a plataforma Android in certos momentos gera InvalidOperationException: Sequence contains no elements quando recupera a 1a. coincidencia da consulta
                try
                {
                    // storeDateTimeAsTicks must be the same on every connection in this class,
                    // otherwise DateTime columns written by one method would be read back wrongly
                    // by another.
                    using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
                    {
                        var query = connection.Table<BoletimColheitaEntity>()
                            .Where(o => o.CodigoOperacaoProgramadaCol.Equals(codigoOperacaoProgramada));

                        // The query runs lazily here, inside the using block and under the lock,
                        // so the rows are read before the connection closes.
                        foreach (var itemEntity in query)
                        {
                            boletins.Add(this._converter.EntityToPOCO(itemEntity));
                        }
                    }

                    return boletins;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Copies RefBoletimDispositivo from the given models onto AuxRefBoletimDispositivo of the
        /// stored rows that share the same Codigo. Only rows not yet sent are touched.
        /// </summary>
        public void updateRefBoletimDispositivoDosBoletins(IList<BoletimColheita> boletins)
        {
            //funcao feita para atualizar referencia do boletim mestre antes de efetuar o upload para o servidor
            try
            {
                using (SQLite.SQLiteConnection connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
                {
                    var query = connection
                        .Table<BoletimColheitaEntity>();
                    // Materialised with ToList so the same entity objects can be changed in memory
                    // and passed to UpdateAll.
                    var boletinsEntities = query.Where(b => !b.FoiEnviadoParaOServidor).ToList();

                    // Nested scan, so the cost is rows times models. If two models share a Codigo,
                    // the last one in the list wins. Pending rows that match no model are still
                    // rewritten, with their values unchanged.
                    foreach (var boletimEntity in boletinsEntities)
                    {
                        foreach (var boletimPoco in boletins)
                        {
                            if (boletimEntity.Codigo == boletimPoco.Codigo)
                            {
                                boletimEntity.AuxRefBoletimDispositivo = boletimPoco.RefBoletimDispositivo;
                            }
                        }
                    }

                    //Atualiza os registros
                    connection.UpdateAll(boletinsEntities, runInTransaction: true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Marks every pending row as sent. Once it runs, ContaQuantidadeDeBoletinsParaUpload
        /// returns 0 and ListaBoletinsParaUpload returns null, so it belongs after a successful
        /// upload.
        /// </summary>
        public void RemovePendenciasDeUpload()
        {
            try
            {
                using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
                {
                    var query = connection.Table<BoletimColheitaEntity>();
                    List<BoletimColheitaEntity> boletinsParaAtualizar = query.Where(b => !b.FoiEnviadoParaOServidor).ToList();

                    foreach (var boletimAtualizado in boletinsParaAtualizar)
                    {
                        boletimAtualizado.FoiEnviadoParaOServidor = true;
                    }

                    // The second argument is runInTransaction, so either all the flags change or
                    // none do.
                    connection.UpdateAll(boletinsParaAtualizar, true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Counts the rows still waiting for upload, meaning those with FoiEnviadoParaOServidor
        /// false. The Count runs as a SQL query without loading the rows.
        /// </summary>
        public int ContaQuantidadeDeBoletinsParaUpload()
        {
            int quantidade = 0;
            try
            {
                using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
                {
                    var query = connection.Table<BoletimColheitaEntity>();
                    quantidade = query.Where(b => !b.FoiEnviadoParaOServidor).Count();
                }

                return quantidade;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the pending rows as models, or null rather than an empty list when none are
        /// pending. Callers must check for null.
        /// </summary>
        public IList<BoletimColheita> ListaBoletinsParaUpload()
        {
            List<BoletimColheita> boletins = null;

            try
            {
                using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
                {
                    var query = connection.Table<BoletimColheitaEntity>();
                    var queryRetorno = query.Where(b => !b.FoiEnviadoParaOServidor);

                    // The list is only created when the count is positive. When it is zero, the
                    // foreach below finds no rows and null is returned.
                    if (queryRetorno != null && queryRetorno.Count() > 0)
                    {
                        boletins = new List<BoletimColheita>();
                    }

                    // This enumerates the query a second time, because the Count above already ran
                    // it once.
                    foreach (var itemEntity in queryRetorno)
                    {
                        boletins.Add(this._converter.EntityToPOCO(itemEntity));
                    }
                }

                return boletins;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches a master bulletin together with the bulletins linked to it. For example, passing
        /// 10 returns the row with Codigo 10 plus every row whose CodigoBoletimColheitaOperacao is
        /// 10, whether or not they were sent. Returns null when nothing matches.
        /// </summary>
        public IList<BoletimColheita> ListaBoletinsParaReenvio(int? CodigoBoletimColheitaOperacao)
        {
            List<BoletimColheita> boletins = null;

            try
            {
                using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
                {
                    var query = connection.Table<BoletimColheitaEntity>();
                    var queryRetorno = query.Where(b =>
                                                        (b.Codigo == CodigoBoletimColheitaOperacao)
                                                        || (b.CodigoBoletimColheitaOperacao == CodigoBoletimColheitaOperacao));

                    if (queryRetorno != null && queryRetorno.Count() > 0)
                    {
                        boletins = new List<BoletimColheita>();
                    }
                    foreach (var itemEntity in queryRetorno)
                    {
                        boletins.Add(this._converter.EntityToPOCO(itemEntity));
                    }
                }

                return boletins;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies bulletins from a second SQLite file, whose path comes from the
        /// IControleArquivoBancoApontamentos registered in the MvvmCross container, into the local
        /// database. Their stop records and input records come along, and every key is remapped to
        /// a newly generated one.
        /// </summary>
        public void SalvaBoletinsImportados()
        {
            IControleArquivoBancoApontamentos controleArquivoBancoApontamentos = Mvx.Resolve<IControleArquivoBancoApontamentos>();
            using (SQLite.SQLiteConnection connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                using (SQLite.SQLiteConnection connectionImportacao = new SQLite.SQLiteConnection(controleArquivoBancoApontamentos.Path, storeDateTimeAsTicks: true))
                {
                    // Only rows that are unsent and have no CodigoBoletimColheitaOperacao are
                    // copied, so linked child bulletins are not imported as top-level rows. The
                    // whole import table is loaded with ToList before filtering.
                    foreach (BoletimColheitaEntity boletim in connectionImportacao.Table<BoletimColheitaEntity>().ToList().Where(b => !b.FoiEnviadoParaOServidor && !b.CodigoBoletimColheitaOperacao.HasValue))
                    {
                        int cdBoletimColheitaImportacao = (int)boletim.Codigo;
                        // The old key is saved first. Clearing it lets Insert assign a new key in
                        // the local table, and the code reads that key back from the object
                        // afterwards.
                        boletim.Codigo = null;
                        connection.Insert(boletim);
                        // This cast assumes Insert filled Codigo back in. For example, imported
                        // bulletin 7 might come out as local bulletin 42.
                        int cdBoletimColheitaNovo = (int)boletim.Codigo;

                        // The old key finds the children in the import file, and the new key is
                        // what they will point to locally.
                        this.SalvaBoletinsParadaImportados(cdBoletimColheitaNovo, cdBoletimColheitaImportacao, connection, connectionImportacao);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the stop records (BoletimParadaEntity) whose CodigoBoletimColheitaOperacao is the
        /// imported bulletin's old key, then repeats the process for their input records.
        /// </summary>
        private void SalvaBoletinsParadaImportados(int cdBoletimColheitaNovo, int cdBoletimColheitaImportacao, SQLite.SQLiteConnection connection, SQLite.SQLiteConnection connectionImportacao)
        {
            foreach (BoletimParadaEntity boletimParada in connectionImportacao.Table<BoletimParadaEntity>().Where(b => b.CodigoBoletimColheitaOperacao == cdBoletimColheitaImportacao))
            {
                int cdBoletimColheitaParadaImportacao = (int)boletimParada.Codigo;
                // Re-parents the record before inserting it. Continuing the example, a stop record
                // that pointed to 7 now points to 42.
                boletimParada.CodigoBoletimColheitaOperacao = cdBoletimColheitaNovo;
                boletimParada.Codigo = null;
                connection.Insert(boletimParada);
                // The new key is read back after the insert. For example, stop record 15 might
                // become 88; its input records are matched on 15 and rewritten to 88.
                int cdBoletimColheitaParadaNovo = (int)boletimParada.Codigo;

                this.SalvaBoletinsInsumoImportados(cdBoletimColheitaParadaNovo, cdBoletimColheitaParadaImportacao, connection, connectionImportacao);
            }
        }

        /// <summary>
        /// Copies the input records (BoletimInsumoEntity) whose CodigoBoletimColheita holds the old
        /// stop key. Despite the field name, the value compared is the stop record's key passed in
        /// by SalvaBoletinsParadaImportados.
        /// </summary>
        private void SalvaBoletinsInsumoImportados(int cdBoletimParadaNovo, int cdBoletimParadaImportacao, SQLite.SQLiteConnection connection, SQLite.SQLiteConnection connectionImportacao)
        {
            foreach (BoletimInsumoEntity boletimInsumo in connectionImportacao.Table<BoletimInsumoEntity>().Where(b => b.CodigoBoletimColheita == cdBoletimParadaImportacao))
            {
                boletimInsumo.CodigoBoletimColheita = cdBoletimParadaNovo;
                // Clearing CodigoBoletimInsumoCol before Insert gives each input record a new
                // local key.
                boletimInsumo.CodigoBoletimInsumoCol = null;
                connection.Insert(boletimInsumo);
            }
        }

        /// <summary>
        /// Same filter as BuscaPorOperacaoProgramada, but it loads the whole table with ToList and
        /// filters in memory, and it runs without the lock.
        /// </summary>
        public IList<BoletimColheita> ListaPorCodigoOperacaoProgramada(int codigoOperacao)
        {
            IList<BoletimColheita> boletins = new List<BoletimColheita>();
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                IEnumerable<BoletimColheitaEntity> query = connection.Table<BoletimColheitaEntity>().ToList()
                                .Where(b => b.CodigoOperacaoProgramadaCol == codigoOperacao);

                BoletimColheitaConverter _conversor = new BoletimColheitaConverter();
                foreach (BoletimColheitaEntity itemEntity in query)
                {
                    BoletimColheita boletim = _conversor.EntityToPOCO(itemEntity);
                    boletins.Add(boletim);
                }
            }
            return boletins;
        }

	    /// <summary>
	    /// Returns the highest hour-meter reading recorded for an equipment, taking the larger of
	    /// the maximum start reading and the maximum end reading. It returns 0 when the equipment
	    /// has no start reading at all.
	    /// </summary>
	    public decimal BuscaHorimetroMinimo(int codigoEquipamento)
		{
			using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
			{
				var query = connection.Table<BoletimColheitaEntity>();
				// Max runs in SQL over the nullable NumHorimetroIni, so it is null when no row
				// matches or when every start reading is null.
				var numHorimetroMaxIni = query
					.Where(b => b.CodigoEquipamento != null &&b.CodigoEquipamento == codigoEquipamento)
					.Max(b => b.NumHorimetroIni);

                if (numHorimetroMaxIni == null)
				    return 0;

                query = connection.Table<BoletimColheitaEntity>();
                // A fresh query is built for the second aggregate instead of reusing the first
                // one.
                decimal? numHorimetroMaxFim = query
                                .Where(b => b.CodigoEquipamento != null && b.CodigoEquipamento == codigoEquipamento)
                                .Max(b => b.NumHorimetroFim);

                // Any comparison with a null NumHorimetroFim is false, so a missing end reading
                // falls through to the start reading. Example: start maximum 1200.5 and end
                // maximum 1210 gives 1210; start maximum 1200.5 and no end readings gives 1200.5.
                if (numHorimetroMaxFim > numHorimetroMaxIni)
                    return (decimal)numHorimetroMaxFim;

                return (decimal)numHorimetroMaxIni;
			}

		}

        /// <summary>
        /// An entry is open for an operator when its DataHoraFimOperacao is null. This reports
        /// whether at least one such row exists for the given CodigoFuncionarioOperador.
        /// </summary>
        public bool ExisteApontamentoAbertoParaUsuario(int codigoFuncionarioOperador)
        {
            bool existeApontamento = false;

            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                //varias vezes a query retornou sem dar erros, mas não trouxe nada de base. forçando carregar a query no toList(), passou a encontrar na base
                var todosOsBoletins = connection.Table<BoletimColheitaEntity>().ToList();

                existeApontamento = connection
                    .Table<BoletimColheitaEntity>().Any(b => b.DataHoraFimOperacao == null && b.CodigoFuncionarioOperador == codigoFuncionarioOperador);
            }

            return existeApontamento;
        }

        /// <summary>
        /// Returns the open bulletin for the operator. Because of First, it throws
        /// InvalidOperationException when no such row exists, so callers check
        /// ExisteApontamentoAbertoParaUsuario beforehand.
        /// </summary>
        public BoletimColheita BuscaBoletimAberto(int codigoFuncionarioOperador)
        {
            BoletimColheita boletim = null;

            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                // When several open rows exist, First picks one without any explicit ordering.
                var query = connection.Table<BoletimColheitaEntity>().Where(b => b.DataHoraFimOperacao == null &&
                                                            b.CodigoFuncionarioOperador == codigoFuncionarioOperador).First();

                boletim = this._converter.EntityToPOCO(query);
            }

            return boletim;
        }

        /// <summary>
        /// Shared builder for the grouped listings. Each group key becomes an Agrupador, and the
        /// boletim property of every item in the group is converted and added. The items are typed
        /// dynamic because each caller groups a different anonymous type.
        /// </summary>
        private IList<AgrupamentoBoletinsColheita> ListaAgrupados(IEnumerable<IGrouping<string, dynamic>> joinAgrupadoBoletimOperacao)
        {
            List<AgrupamentoBoletinsColheita> agrupamentoBoletins = null;

            // Returns null instead of an empty list when there are no groups, the same as the
            // public callers.
            if (joinAgrupadoBoletimOperacao.Count() > 0)
            {
                agrupamentoBoletins = new List<AgrupamentoBoletinsColheita>();

                foreach (var agrupado in joinAgrupadoBoletimOperacao)
                {
                    AgrupamentoBoletinsColheita agrupamento = new AgrupamentoBoletinsColheita();
                    agrupamento.Agrupador = agrupado.Key;

                    foreach (dynamic item in agrupado)
                    {
                        // The element has to expose a member named boletim holding a
                        // BoletimColheitaEntity. If that member is missing, the failure only
                        // appears at runtime through dynamic binding.
                        dynamic boletimEntity = item.boletim;

                        agrupamento.Add(_converter.EntityToPOCO(boletimEntity));
                    }

                    agrupamentoBoletins.Add(agrupamento);
                }
            }

            // Groups come out sorted by their label text, not by the order in which they were
            // found.
            if (agrupamentoBoletins != null && agrupamentoBoletins.Count() > 0)
            {
                return agrupamentoBoletins
                    .OrderBy(agrupamento => agrupamento.Agrupador)
                    .ToList();
            }
            return null;
        }

        /// <summary>
        /// Lists the logged user's bulletins that have no CdParada, grouped by the shift
        /// description (TurnoEntity.Descricao). Returns null when there are none.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaAgrupadosPorTurno(int codigoFuncionarioLogado)
        {
            #region versão funcional
            IList<BoletimColheitaEntity> listaBoletins = null;
            IList<TurnoEntity> listaTurnos = null;
            
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                listaBoletins = connection.Table<BoletimColheitaEntity>().ToList();
                listaTurnos = connection.Table<TurnoEntity>().ToList();
            }

            // This is an inner join on CodigoTurno against the shift Codigo, cast to int? so the
            // key types match. Bulletins with no shift, or with a shift code missing from the
            // table, are dropped.
            var operacoes = listaBoletins
		        .Join(listaTurnos, boletim => boletim.CodigoTurno, turno => turno.Codigo as int?,
			        (boletim, turno) => new { boletim, turno})
		        .Where(a => a.boletim.CdParada == null && a.boletim.CodigoFuncionarioDigitador == codigoFuncionarioLogado)
		        .Select(a => new { boletim = a.boletim, Descricao = a.turno.Descricao }); 
            
            // The query is evaluated here and again during grouping, because the LINQ chain is not
            // materialised.
            if (operacoes.Count() > 0)
            {
                var boletinsAgrupados = operacoes.GroupBy(r => r.Descricao);
                return ListaAgrupados(boletinsAgrupados);
            }
            return null;
            #endregion
        }

        /// <summary>
        /// Same steps as the shift listing, but joined on CodigoFrenteOperacao and grouped by the
        /// front's Descricao. Bulletins without a matching front are dropped by the join.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaAgrupadosPorFrenteOperacao(int codigoFuncionarioLogado)
        {
            IList<BoletimColheitaEntity> listaBoletins = null;
            IList<FrenteOperacaoEntity> listaFrentes = null;

            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                listaBoletins = connection.Table<BoletimColheitaEntity>().ToList();
                listaFrentes = connection.Table<FrenteOperacaoEntity>().ToList();
            }
            
            var operacoes = listaBoletins
	            .Join(listaFrentes, boletim => boletim.CodigoFrenteOperacao, frente => frente.Codigo as int?,
		            (boletim, frente) => new { boletim, frente})
	            .Where(a => a.boletim.CdParada == null && a.boletim.CodigoFuncionarioDigitador == codigoFuncionarioLogado)
	            .Select(a => new { boletim = a.boletim, Descricao = a.frente.Descricao }); 
            
            if (operacoes.Count() > 0)
            {
                var boletinsAgrupados = operacoes.GroupBy(r => r.Descricao);
                return ListaAgrupados(boletinsAgrupados);
            }
            return null;
        }

        /// <summary>
        /// Groups the user's bulletins that have no CdParada by DataOperacao. The label is the date
        /// formatted as dd/MM/yyyy, for example a stored "2020-03-05" becomes "05/03/2020". Returns
        /// null when there are none.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaAgrupadosPorDataOperacao(int codigoFuncionarioLogado)
        {
            IList<AgrupamentoBoletinsColheita> listaBoletinsAgrupados = null;
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                // Sorting happens in SQL on the stored text, and GroupBy keeps the order in which
                // each key first appears, so the groups follow the text order of DataOperacao.
                var query = connection.Table<BoletimColheitaEntity>()
                                                    .Where(b => b.CdParada == null && b.CodigoFuncionarioDigitador == codigoFuncionarioLogado)
                                                    .OrderBy(b => b.DataOperacao);

                var operacoesAgrupadasPorData = query.GroupBy(b => b.DataOperacao);
                if(operacoesAgrupadasPorData.Count() > 0)
                {
                    listaBoletinsAgrupados = new List<AgrupamentoBoletinsColheita>();
                    foreach (IGrouping<string, BoletimColheitaEntity> item in operacoesAgrupadasPorData)
                    {
                        AgrupamentoBoletinsColheita boletimAgrupado = new AgrupamentoBoletinsColheita();
                        // The key is parsed with the invariant culture, so a DataOperacao that is
                        // not a parseable date throws FormatException here.
                        DateTime parsedData = DateTime.Parse(item.Key, CultureInfo.InvariantCulture);
                        boletimAgrupado.Agrupador = parsedData.ToString("dd/MM/yyyy");

                        foreach (BoletimColheitaEntity boletimEntity in item)
                        {
                            boletimAgrupado.Add(_converter.EntityToPOCO(boletimEntity));
                        }
                        listaBoletinsAgrupados.Add(boletimAgrupado);
                    }
                }
            }
            return listaBoletinsAgrupados;
        }

        /// <summary>
        /// Joins bulletins to OperacaoProgramadaEntity through CodigoOperacaoProgramadaCol and
        /// groups the user's bulletins that have no CdParada by DescricaoOperacao, sorted and
        /// labelled by ListaAgrupados.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaAgrupadosPorOperacao(int codigoFuncionarioLogado)
        {
            IList<BoletimColheitaEntity> listaBoletins = null;
            IList<OperacaoProgramadaEntity> listaOperacaoProgramada = null;

            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                listaBoletins = connection.Table<BoletimColheitaEntity>().ToList();
                listaOperacaoProgramada = connection.Table<OperacaoProgramadaEntity>().ToList();
            }
            
            var operacoes = listaBoletins
	            .Join(listaOperacaoProgramada, boletim => boletim.CodigoOperacaoProgramadaCol, operacaoProgramada => operacaoProgramada.Codigo as int?,
		            (boletim, operacaoProgramada) => new { boletim, operacaoProgramada})
	            .Where(a => a.boletim.CdParada == null && a.boletim.CodigoFuncionarioDigitador == codigoFuncionarioLogado)
	            .Select(a => new { boletim = a.boletim, DescricaoOperacao = a.operacaoProgramada.DescricaoOperacao }); 
            
            if (operacoes.Count() > 0)
            {
                var boletinsAgrupados = operacoes.GroupBy(r => r.DescricaoOperacao);
                return ListaAgrupados(boletinsAgrupados);
            }
            return null;
        }

        /// <summary>
        /// Same join as ListaAgrupadosPorOperacao, but grouped by DescricaoOS. The anonymous type
        /// still carries the member boletim that ListaAgrupados reads.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaAgrupadosPorOS(int codigoFuncionarioLogado)
        {
            IList<BoletimColheitaEntity> listaBoletins = null;
            IList<OperacaoProgramadaEntity> listaOperacaoProgramada = null;

            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                listaBoletins = connection.Table<BoletimColheitaEntity>().ToList();
                listaOperacaoProgramada = connection.Table<OperacaoProgramadaEntity>().ToList();
            }
            
            var operacoes = listaBoletins
	            .Join(listaOperacaoProgramada, boletim => boletim.CodigoOperacaoProgramadaCol, operacaoProgramada => operacaoProgramada.Codigo as int?,
		            (boletim, operacaoProgramada) => new { boletim, operacaoProgramada})
	            .Where(a => a.boletim.CdParada == null && a.boletim.CodigoFuncionarioDigitador == codigoFuncionarioLogado)
	            .Select(a => new { DescricaoOS = a.operacaoProgramada.DescricaoOS, boletim = a.boletim}); 
            
            if (operacoes.Count() > 0)
            {
                var boletinsAgrupados = operacoes.GroupBy(r => r.DescricaoOS);
                return ListaAgrupados(boletinsAgrupados);
            }
            return null;
        }

        /// <summary>
        /// Groups the user's bulletins that have no CdParada by the scheduled operation's Regiao,
        /// Projeto and Talhao together. Each label is the Local value of the converted
        /// OperacaoProgramada. Unlike the other listings, the groups are not sorted.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaAgrupadosPorTalhao(int codigoFuncionarioLogado)
        {
            #region versão funcional
            IList<BoletimColheitaEntity> listaBoletins = null;
            IList<OperacaoProgramadaEntity> listaOperacaoProgramada = null;
            OperacaoProgramadaConverter _OperacaoProgramadaConverter = new OperacaoProgramadaConverter();
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                listaBoletins = connection.Table<BoletimColheitaEntity>().ToList();
                listaOperacaoProgramada = connection.Table<OperacaoProgramadaEntity>().ToList();
            }
            
            var operacoes = listaBoletins
	            .Join(listaOperacaoProgramada, boletim => boletim.CodigoOperacaoProgramadaCol, operacaoProgramada => operacaoProgramada.Codigo as int?,
		            (boletim, operacaoProgramada) => new { boletim, operacaoProgramada})
	            .Where(a => a.boletim.CdParada == null && a.boletim.CodigoFuncionarioDigitador == codigoFuncionarioLogado)
	            .Select(a => new { boletim = a.boletim, operacaoProgramada = a.operacaoProgramada }); 
            
            List<AgrupamentoBoletinsColheita> listaBoletinsColheitaAgrupados = null;

            if (operacoes.Count() > 0)
            {
                // Grouping on an anonymous type compares all three fields by value, so rows that
                // agree on Regiao, Projeto and Talhao share one group even when they come from
                // different scheduled operations.
                var boletinsAgrupados = operacoes
                    .GroupBy(resultado => new { resultado.operacaoProgramada.Regiao, resultado.operacaoProgramada.Projeto, resultado.operacaoProgramada.Talhao });

                listaBoletinsColheitaAgrupados = new List<AgrupamentoBoletinsColheita>();

                foreach (var agrupado in boletinsAgrupados)
                {
                    AgrupamentoBoletinsColheita agrupamento = new AgrupamentoBoletinsColheita();
                    foreach (var registro in agrupado)
                    {
                        OperacaoProgramadaEntity operacaoProgramada = registro.operacaoProgramada;
                        BoletimColheitaEntity boletimEntity = registro.boletim;
                        
                        // The label is taken from the first record in the group. If that Local is
                        // empty or whitespace, the next record's operation is converted and tried,
                        // and so on.
                        if (string.IsNullOrWhiteSpace(agrupamento.Agrupador))
                        {
                            OperacaoProgramada operacaoProgramadaPOCO = _OperacaoProgramadaConverter.EntityToPOCO(operacaoProgramada);
                            agrupamento.Agrupador = operacaoProgramadaPOCO.Local;
                        }

                        agrupamento.Add(_converter.EntityToPOCO(boletimEntity));
                    }
                    listaBoletinsColheitaAgrupados.Add(agrupamento);
                }
            }
            // Stays null when no bulletin matched, because the list is only created inside the if.
            return listaBoletinsColheitaAgrupados;
            #endregion
        }

        /// <summary>
        /// Returns QtdDuracao of the bulletin with the given Codigo. First throws
        /// InvalidOperationException when no row has that code.
        /// </summary>
        public Decimal? BuscaQuantidadeDuracao(int codigoBoletimColheita)
        {
            Decimal? quantidadeDuracao = null;
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                var query = connection.Table<BoletimColheitaEntity>();
                BoletimColheitaEntity boletim = query.Where(b => b.Codigo == codigoBoletimColheita).First();
                
                if (boletim != null)
                {
                    quantidadeDuracao = boletim.QtdDuracao;
                }
            }

            return quantidadeDuracao;
        }

        /// <summary>
        /// Returns VlrVolumeApontado of the bulletin with the given Codigo. As in
        /// BuscaQuantidadeDuracao, First throws when no row has that code.
        /// </summary>
        public Decimal? BuscaVolumeApontado(int codigoBoletimColheita)
        {
            Decimal? volumeApontado = null;
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                var query = connection.Table<BoletimColheitaEntity>();
                BoletimColheitaEntity boletim = query.Where(b => b.Codigo == codigoBoletimColheita).First();

                if (boletim != null)
                {
                    volumeApontado = boletim.VlrVolumeApontado;
                }
            }

            return volumeApontado;
        }

        /// <summary>
        /// Returns the bulletins where the employee is both the one who typed them in and the
        /// operator, and whose start time falls on the same calendar day as dataApontamento. It
        /// returns an empty list, never null.
        /// </summary>
        public IList<BoletimColheita> ListaBoletinsOperacionaisPorFuncionario(int codigoFuncionario, DateTime dataApontamento)
        {
            IList<BoletimColheita> listaBoletins = new List<BoletimColheita>();
            using (var connection = new SQLite.SQLiteConnection(_pathSQLite, storeDateTimeAsTicks: true))
            {
                // Only the employee filter runs in SQL. The date filter is applied later on the
                // converted models.
                var query = connection.Table<BoletimColheitaEntity>()
                                                    .Where(b => b.CodigoFuncionarioDigitador == codigoFuncionario
                                                  && b.CodigoFuncionarioOperador == codigoFuncionario);

                if (query != null && query.Count() > 0)
                {
                    List<BoletimColheita> boletinsColheitaDoFuncionario = new List<BoletimColheita>();
                    foreach (var itemEntity in query)
                    {
                        boletinsColheitaDoFuncionario.Add(this._converter.EntityToPOCO(itemEntity));
                    }

                    // Both sides are compared with .Date, so the time of day is ignored. Bulletins
                    // with no DataHoraIniOperacao are left out.
                    listaBoletins = boletinsColheitaDoFuncionario.Where(b => b.DataHoraIniOperacao.HasValue && b.DataHoraIniOperacao.Value.Date.Equals(dataApontamento.Date))
                                                            .ToList();
                }
            }

            // Still the empty list created at the start when no row matched the employee filter.
            return listaBoletins;
        }
	}
}

/*
 * Manages harvest work records on the device: start/stop production records, the stop records that
 * point to them through CodigoBoletimColheitaOperacao and are told apart by a non-null
 * CodigoParada, and manually typed entries. Saving goes through Salvar(boletim, operacao[,
 * volumeAntigo]), which computes the record's volume, swaps the old volume for the new one in the
 * scheduled operation's ProducaoRealizada, and then runs the base save. That save raises the
 * "IsApontamentoPendente" preference, which imports also raise and which removals and full uploads
 * clear. Upload methods check the battery first, then build lists whose device references are
 * created on a first upload and reused when records are sent again. Totals for the day are read
 * from the list that ListaBoletinsStartStopPorUsuarioLogado loads and fills in.
 */
using System;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using System.Collections.Generic;
using System.Text;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Util;

using Dratevik.ApontamentoColheita.Core.Dao;
using System.Linq;
using MvvmCross.Platform;
using System.Collections.ObjectModel;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Plugin.Battery;
using Plugin.DeviceInfo;

namespace Dratevik.ApontamentoColheita.Core.Service
{
	/// <summary>
	/// Classe que representa os serviços oferecidos para a entidade BoletimColheita
	/// </summary>
	public class BoletimColheitaService : BaseService<BoletimColheita, BoletimColheitaEntity> {
        /// <summary>
        /// Used to list, delete and save the stop records that belong to a production record.
        /// </summary>
        private BoletimParadaService _boletimParadaService;
        /// <summary>
        /// Used to load and save the scheduled operation whose ProducaoRealizada is adjusted each
        /// time a record's volume is added or removed.
        /// </summary>
        private OperacaoProgramadaService _operacaoProgramadaService;
        /// <summary>
        /// Holds the "IsApontamentoPendente" flag shared by Salvar, Remover,
        /// ImportaApontamentosDeTerceiros and RemovePendenciasDeUpload.
        /// </summary>
        private IControlePreferencias _controlePreferencias;

		/// <summary>
		/// Construtor da classe BoletimColheitaService
		/// </summary>
		public BoletimColheitaService() {
			_dao = new BoletimColheitaDao();
            _boletimParadaService = new BoletimParadaService();
            _operacaoProgramadaService = new OperacaoProgramadaService();
            // The preferences service is resolved from the MvvmCross container when the service is
            // built, so it must be registered before any BoletimColheitaService is created.
            _controlePreferencias = Mvx.Resolve<IControlePreferencias>(); 
        }

        /// <summary>
        /// Calcula a quantidade total de producao realizada
        /// </summary>
        /// <returns>int</returns>
		public int CalculaQuantidadeTotalDeProducao(IList<BoletimColheita> listaBoletins) {
            // Sums QtdProducao over production records only. Stop records and records with no
            // quantity add nothing, and an empty list gives 0. Example: quantities 5, null and 3
            // plus one stop record give 8.
            int quantidadeTotal = 0;

            foreach (var boletin in listaBoletins)
            {
                if (IsBoletimParada(boletin))
                {
                    continue;
                }

                if (boletin.QtdProducao.HasValue)
                {
                    quantidadeTotal += boletin.QtdProducao.Value;
                }
            }

            return quantidadeTotal;
        }

        /// <summary>
        /// Calcula o tempo total de parada realizada
        /// </summary>
        /// <returns>decimal</returns>
        public decimal CalculaTempoTotalParada(List<BoletimParada> listaBoletinsParada)
        {
            // Hours are summed as a TimeSpan and turned into decimal hours at the end; stops
            // without both a start and an end are skipped.
            TimeSpan tempoParada = new TimeSpan(0, 0, 0, 0, 0);
            foreach (var boletimParada in listaBoletinsParada)
            {
                if (boletimParada.DataHoraIniOperacao != null && boletimParada.DataHoraFimOperacao != null)
                {
                    DateTime dataFimOperacao = boletimParada.DataHoraFimOperacao.Value;
                    // Duration() makes the running total non-negative after each addition.
                    // Example: a total of 1 h plus a span of -2 h gives -1 h, which becomes 1 h.
                    tempoParada = tempoParada.Add(dataFimOperacao.Subtract(boletimParada.DataHoraIniOperacao.Value)).Duration();
                }
            }

            // Example: stops of 45 min and 30 min give 1.25.
            return Convert.ToDecimal(tempoParada.TotalHours);
        }

        /// <summary>
        /// Net production hours for the logged-in user on the given day: each real production
        /// record adds its span and then loses the spans of its own stops. Example: a record from
        /// 07:00 to 15:00 with stops of 1 h and 30 min adds 6.5 h.
        /// </summary>
        public decimal CalculaTempoTotalProducaoStartStopDoDia(DateTime dataApontamento)
        {
            IList<BoletimColheita> listaBoletins = this.ListaBoletinsStartStopPorUsuarioLogado(dataApontamento);
            TimeSpan tempoProducao = new TimeSpan(0, 0, 0, 0, 0);

            foreach (var boletim in listaBoletins)
            {
                // Stop records and records whose QtdProducao is 0 are left out of production time.
                if(IsBoletimParada(boletim) || IsProducaoFalsa(boletim))
                {
                    continue;
                }

                if (boletim.DataHoraFimOperacao != null && boletim.DataHoraIniOperacao != null)
                {
                    TimeSpan tempoOperacao = boletim.DataHoraFimOperacao.Value.Subtract(boletim.DataHoraIniOperacao.Value);
                    tempoProducao = tempoProducao.Add(tempoOperacao);

                    // Stops are read from the stop service by this record's code, not from the day
                    // list, so they are subtracted even though they were never added.
                    var listaBoletinsParada = _boletimParadaService.ListaPorCodigoBoletimColheita(boletim.Codigo.Value);

                    if (listaBoletinsParada != null && listaBoletinsParada.Count > 0)
                    {
                        foreach(var boletimParada in listaBoletinsParada)
                        {
                            if (boletimParada.DataHoraFimOperacao != null && boletimParada.DataHoraIniOperacao != null)
                            {
                                TimeSpan tempoParada = boletimParada.DataHoraFimOperacao.Value.Subtract(boletimParada.DataHoraIniOperacao.Value);
                                tempoProducao = tempoProducao.Subtract(tempoParada);
                            }
                        }
                    }
                }
            }

            return Convert.ToDecimal(tempoProducao.TotalHours);
        }

        /// <summary>
        /// Sums the spans of the stop records in the day list built by
        /// ListaBoletinsStartStopPorUsuarioLogado and returns them as decimal hours; production
        /// records are skipped.
        /// </summary>
        public decimal CalculaTempoTotalParadaStartStopDoDia(DateTime dataApontamento)
        {
            IList<BoletimColheita> listaBoletins = this.ListaBoletinsStartStopPorUsuarioLogado(dataApontamento);
            TimeSpan tempoParada = new TimeSpan(0, 0, 0, 0, 0);
            
            foreach(var boletim in listaBoletins)
            {
                if(!IsBoletimParada(boletim))
                {
                    continue;
                }
                
                // An open stop, one with no end yet, adds nothing.
                if (boletim.DataHoraFimOperacao != null)
                {
                    TimeSpan tempoOperacao = boletim.DataHoraFimOperacao.Value.Subtract(boletim.DataHoraIniOperacao.Value);
                    tempoParada = tempoParada.Add(tempoOperacao);
                }
            }

            return Convert.ToDecimal(tempoParada.TotalHours);
        }

        /// <summary>
        /// Importa os boletins recebidos de um banco externo de apontamentos
        /// </summary>
        /// <returns>void</returns>
        /// <param name="bancoSqliteEmBytes">Banco SQLite em bytes.</param>
        public void ImportaApontamentosDeTerceiros(Byte[] bancoSqliteEmBytes) {
            
            // Import order: the database file is replaced with the received bytes first, so that
            // the DAO reads the imported records from the new file when it saves them.
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;
            IControleArquivoBancoApontamentos controleArquivoBancoApontamento = Mvx.Resolve<IControleArquivoBancoApontamentos>();

            controleArquivoBancoApontamento.SubstituiBancoDeDados(bancoSqliteEmBytes);
            boletimColheitaDao.SalvaBoletinsImportados();

            // The imported records are unsent, so they raise the pending-upload flag as Salvar does.
            if (ContaBoletinsParaUpload() > 0)
            {
                _controlePreferencias.ArmazenaInformacao("IsApontamentoPendente", true);
            }
        }

        /// <summary>
        /// Returns the records stored for one scheduled operation code, as the DAO finds them.
        /// </summary>
        public IList<BoletimColheita> BuscaPorOperacaoProgramada(int cdOperacaoProgramada) {
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;
            return boletimColheitaDao.BuscaPorOperacaoProgramada(cdOperacaoProgramada);
        }

        /// <summary>
        /// Checks by the logged-in user's employee code, so it needs an active user session.
        /// </summary>
        public bool UsuarioLogadoPossuiApontamentoAberto() {
            Usuario usuario = SessaoUsuario<Usuario>.Usuario;
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;
            return boletimColheitaDao.ExisteApontamentoAbertoParaUsuario(usuario.CodigoFuncionario);
        }

        /// <summary>
        /// Sets boletim.VlrProducao as a side effect and returns QtdProducao times that value,
        /// rounded to 3 decimals. For activity type "A" the unit value is the operation's tree
        /// volume; for other types it is the equipment capacity, or 0 when no equipment is set.
        /// </summary>
        public decimal CalculaVolumeApontado(BoletimColheita boletim, OperacaoProgramada operacaoProgramada) {

            if (operacaoProgramada.TipAtividade.Equals("A"))
            {
                boletim.VlrProducao = operacaoProgramada.VlrVolumeArvore;
            }
            else if (boletim.ObjEquipamento == null)
            {
                boletim.VlrProducao = 0;
            }
            else 
            {
                boletim.VlrProducao = boletim.ObjEquipamento.ValorCapacidade;
            }
                    
            // Nullable arithmetic: a null QtdProducao or unit value gives a null product, and the
            // method then returns 0. Example: 4 units at 0.2575 give 1.030.
            var volumeApontado = boletim.QtdProducao * boletim.VlrProducao;

            if (volumeApontado != null)
            {
                volumeApontado = Math.Round((decimal)volumeApontado, 3);
                return (decimal)volumeApontado;
            }
                
            return 0;
        }

        /// <summary>
        /// Deletes a record together with its stop records and takes its volume back out of the
        /// scheduled operation's realized production.
        /// </summary>
        public override void Remover(BoletimColheita boletimColheita)
        {
            var listabolParada = _boletimParadaService.ListaPorCodigoBoletimColheita(boletimColheita.Codigo.Value);
            if (listabolParada != null && listabolParada.Count > 0)
            {
                foreach (var boletimParada in listabolParada)
                {
                    // Only stops that have a stored code are deleted; stops not yet saved are
                    // skipped.
                    if (boletimParada.Codigo.HasValue)
                    {
                        _boletimParadaService.Remover(boletimParada);
                    }
                }
            }

            // The volume is read while the record still exists, before base.Remover deletes it.
            var volumeApontado = ((BoletimColheitaDao)_dao).BuscaVolumeApontado(boletimColheita.Codigo.Value);

            base.Remover(boletimColheita);
            // The code is cleared so the object no longer refers to the deleted row;
            // RemoveApontamentoManual relies on this before the entry is saved again.
            boletimColheita.Codigo = null;
            
            if (volumeApontado != null)
            {
                // Example: an operation with 50 produced and a removed record with a volume of 7.5
                // is saved with 42.5.
                var op = _operacaoProgramadaService.BuscaPorCodigo(boletimColheita.CodigoOperacaoProgramadaCol);
                op.ProducaoRealizada -= volumeApontado;
                _operacaoProgramadaService.Salvar(op);
            }

            // The pending flag is cleared only once no record is left waiting for upload.
            if (ContaBoletinsParaUpload() == 0 && _controlePreferencias.GetInformacaoBooleana("IsApontamentoPendente"))
            {
                _controlePreferencias.ArmazenaInformacao("IsApontamentoPendente", false);
            }
        }

        /// <summary>
        /// Passes the code straight to the DAO's duration query.
        /// </summary>
        public decimal? BuscaQuantidadeDuracao(int codigoBoletimColheita)
        {
                return ((BoletimColheitaDao)_dao).BuscaQuantidadeDuracao(codigoBoletimColheita);           
        }

        /// <summary>
        /// Returns false at the first stop whose start and end fall outside the shift, as judged by
        /// BoletimParadaService; an empty list returns true.
        /// </summary>
        public bool IsBoletinsParadasManuaisValidas(IList<BoletimParada> listaBoletinsParada, Turno turno){
            foreach (BoletimParada boletim in listaBoletinsParada)
            {
                if (!_boletimParadaService.IsHorarioBoletimParadaValido(boletim.DataHoraIniOperacao, boletim.DataHoraFimOperacao, turno))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Used when a manual entry is edited. The stored record is deleted, and its stops are kept
        /// in memory with their codes and links cleared, together with those of their supply
        /// entries, so they can be saved again under the record's new code.
        /// </summary>
        private void RemoveApontamentoManual(BoletimColheita boletimColheita)
        {
            Remover(boletimColheita);
            if (boletimColheita.ListaBoletinsParada != null && boletimColheita.ListaBoletinsParada.Count > 0)
            {
                foreach (BoletimParada bol in boletimColheita.ListaBoletinsParada)
                {
                    if (bol.ListaBoletinsInsumo != null && bol.ListaBoletinsInsumo.Count > 0)
                    {
                        foreach (BoletimInsumo boliInsumo in bol.ListaBoletinsInsumo)
                        {
                            boliInsumo.CodigoBoletimColheita = null;
                            boliInsumo.CodigoBoletimInsumoCol = null;
                        }
                    }
                    bol.Codigo = null;
                    bol.CodigoBoletimColheitaOperacao = null;
                }
            }
        }

        /// <summary>
        /// The old volume is subtracted before the new one is added so that re-saving a record
        /// replaces its contribution instead of counting it twice. A null ProducaoRealizada or new
        /// volume counts as zero. Example: 100 produced, old 12, new 15 gives 103.
        /// </summary>
        private void AtualizaQuantidadeDeProducaoRealizada(decimal? novoVolumeArvore, decimal? volumeArvoreAntigo, OperacaoProgramada operacaoProgramada) {

            // A null total is treated as 0 first; otherwise the nullable sums below would stay
            // null.
            if(operacaoProgramada.ProducaoRealizada == null) {
                operacaoProgramada.ProducaoRealizada = 0;
            }
            if (volumeArvoreAntigo != null)
            {
                operacaoProgramada.ProducaoRealizada = operacaoProgramada.ProducaoRealizada - volumeArvoreAntigo;
            }
            operacaoProgramada.ProducaoRealizada = operacaoProgramada.ProducaoRealizada + (novoVolumeArvore ?? 0);
            _operacaoProgramadaService.Salvar(operacaoProgramada);
        }

        /// <summary>
        /// Saves a manual entry, either new or edited. An edit deletes the stored record first and
        /// saves it again, so the old volume is read before that deletion and handed to Salvar to
        /// be swapped for the new one. Throws with the out-of-shift message when any stop falls
        /// outside the entry's shift.
        /// </summary>
        public void SalvaApontamentoManual(BoletimColheita boletimColheita, OperacaoProgramada operacaoProgramada)
        {
            if (this.IsBoletinsParadasManuaisValidas(boletimColheita.ListaBoletinsParada, boletimColheita.ObjTurno))
            {
                decimal? volumeApontadoAntigo = null;

                // The flag is copied onto the operation here and persisted when
                // AtualizaQuantidadeDeProducaoRealizada saves the operation.
                if (boletimColheita.FlagCtoOperacao == "S")
                {
                    operacaoProgramada.FlagCtoOperacao = "S";
                }

                if (boletimColheita.Codigo != null)
                {
                    volumeApontadoAntigo = ((BoletimColheitaDao)_dao).BuscaVolumeApontado(boletimColheita.Codigo.Value);
                    RemoveApontamentoManual(boletimColheita);
                }
                
                boletimColheita.CodigoOperacaoProgramadaCol = operacaoProgramada.Codigo;
                boletimColheita.CodigoFuncionarioDigitador = SessaoUsuario<Usuario>.Usuario.CodigoFuncionario;
                boletimColheita.CodigoUnidade = operacaoProgramada.CodigoUnidade;
                boletimColheita.CodigoUnidadeGestao = operacaoProgramada.CodigoUnidadeGestao;
                // Missing hour meter readings are stored as 0.
                if (boletimColheita.NumHorimetroIni == null)
                {
                    boletimColheita.NumHorimetroIni = 0;
                }
                if (boletimColheita.NumHorimetroFim == null)
                {
                    boletimColheita.NumHorimetroFim = 0;
                }


                // Only the time of day is taken from the start and end fields; the date always
                // comes from DataOperacao.
                DateTime dataHoraIniOperacao = boletimColheita.DataOperacao.Value.Date + boletimColheita.DataHoraIniOperacao.Value.TimeOfDay;
                DateTime dataHoraFimOperacao = boletimColheita.DataOperacao.Value.Date + boletimColheita.DataHoraFimOperacao.Value.TimeOfDay;

                // An end before the start means the work crossed midnight. Example: 22:00 to 02:00
                // on the operation date becomes 02:00 on the next day, a span of 4 h.
                if (dataHoraFimOperacao < dataHoraIniOperacao)
                {
                    dataHoraFimOperacao = dataHoraFimOperacao.AddDays(1);
                }

                boletimColheita.DataHoraIniOperacao = dataHoraIniOperacao;
                boletimColheita.DataHoraFimOperacao = dataHoraFimOperacao;
                // The record is saved before its stops, so that Codigo holds the new key when
                // SalvaBoletinsParadaManual copies it into each stop.
                Salvar(boletimColheita, operacaoProgramada, volumeApontadoAntigo);
                
                if (boletimColheita.ListaBoletinsParada != null && boletimColheita.ListaBoletinsParada.Count > 0)
                {
                    this.SalvaBoletinsParadaManual(boletimColheita);
                }

            }
            else
            {
                throw new Exception(Resources.AppResource.mensagemParadasForaTurno);
            }
        }

        /// <summary>
        /// Each stop takes its date, equipment, operator, typist, units and parent code from the
        /// production record, gets the same midnight rollover, and is marked "L" or "O" depending
        /// on whether the session user is a leader.
        /// </summary>
        private void SalvaBoletinsParadaManual(BoletimColheita boletimColheita)
        {
            if (boletimColheita.ListaBoletinsParada != null && boletimColheita.ListaBoletinsParada.Count > 0)
            {
                foreach (BoletimParada boletimParada in boletimColheita.ListaBoletinsParada)
                {
                    // Null hour meter readings are saved as 0.
                    boletimParada.NumHorimetroFim = boletimParada.NumHorimetroFim.GetValueOrDefault();
                    boletimParada.NumHorimetroIni = boletimParada.NumHorimetroIni.GetValueOrDefault();
                    boletimParada.DataOperacao = boletimColheita.DataOperacao;
                    boletimParada.ObjEquipamento = boletimColheita.ObjEquipamento;
                    boletimParada.CodigoFuncionarioOperador = boletimColheita.CodigoFuncionarioOperador;
                    boletimParada.CodigoFuncionarioDigitador = boletimColheita.CodigoFuncionarioDigitador;
                    boletimParada.CodigoBoletimColheitaOperacao = boletimColheita.Codigo;
                    boletimParada.CodigoUnidade = boletimColheita.CodigoUnidade;
                    boletimParada.CodigoUnidadeGestao = boletimColheita.CodigoUnidadeGestao;

                    DateTime dataHoraIniOperacao = boletimParada.DataOperacao.Value.Date + boletimParada.DataHoraIniOperacao.Value.TimeOfDay;
                    DateTime dataHoraFimOperacao = boletimParada.DataOperacao.Value.Date + boletimParada.DataHoraFimOperacao.Value.TimeOfDay;

                    if (dataHoraFimOperacao < dataHoraIniOperacao)
                    {
                        dataHoraFimOperacao = dataHoraFimOperacao.AddDays(1);
                    }

                    boletimParada.DataHoraIniOperacao = dataHoraIniOperacao;
                    boletimParada.DataHoraFimOperacao = dataHoraFimOperacao;

                    if (SessaoUsuario<Usuario>.Usuario.IsLider)
                    {
                        boletimParada.TipBoletim = "L";
                    }
                    else
                    {
                        boletimParada.TipBoletim = "O";
                    }

                    _boletimParadaService.Salvar(boletimParada);
                }
            }
        }

      
        /// <summary>
        /// Busca o boletim em aberto no dispositivo do operador
        /// </summary> 
        /// <returns>BoletimColheita</returns>
        public BoletimColheita GetApontamentoAberto()
        {
            // Loads the user's open record and attaches that record's open stop, if there is one,
            // as a one-item stop list; without an open stop ListaBoletinsParada is left as it was
            // loaded.
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;
            BoletimParadaDao boletimParadaDao = new BoletimParadaDao();

            Usuario usuario = SessaoUsuario<Usuario>.Usuario;

            BoletimColheita boletimColheita = boletimColheitaDao.BuscaBoletimAberto(usuario.CodigoFuncionario);

            BoletimParada boletimParada = boletimParadaDao.BuscaBoletimAberto(usuario.CodigoFuncionario, boletimColheita.Codigo.Value);

            if (boletimParada != null) {
                boletimColheita.ListaBoletinsParada = new ObservableCollection<BoletimParada>();
                boletimColheita.ListaBoletinsParada.Add(boletimParada);
            }

            return boletimColheita;
        }

        /// <summary>
        /// Looks up the stored volume only for records that already have a code; a new record
        /// passes null, so nothing is subtracted from the operation.
        /// </summary>
        public void Salvar(BoletimColheita boletimColheita, OperacaoProgramada operacaoProgramada) {
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;

            decimal? volumeApontadoAntigo = null;

            if (boletimColheita.Codigo.HasValue) {
                volumeApontadoAntigo = boletimColheitaDao.BuscaVolumeApontado(boletimColheita.Codigo.Value);
            }
            Salvar(boletimColheita, operacaoProgramada, volumeApontadoAntigo);
        }

        /// <summary>
        /// For activity types "M", "I" and "E" no volume is computed and the VlrVolumeApontado
        /// already on the record is used. For any other type it is recomputed from quantity and
        /// unit value.
        /// </summary>
        public void Salvar(BoletimColheita boletimColheita, OperacaoProgramada operacaoProgramada, decimal? volumeApontadoAntigo)
        {
            if (!operacaoProgramada.TipAtividade.Equals("M") && !operacaoProgramada.TipAtividade.Equals("I") && !operacaoProgramada.TipAtividade.Equals("E")) {
                boletimColheita.VlrVolumeApontado = this.CalculaVolumeApontado(boletimColheita, operacaoProgramada);
            }
            // The operation is updated and saved before the record itself is saved.
            this.AtualizaQuantidadeDeProducaoRealizada(boletimColheita.VlrVolumeApontado, volumeApontadoAntigo, operacaoProgramada);
            Salvar(boletimColheita);
        }

        /// <summary>
        /// After the base save, the pending flag is raised for a record not yet sent, unless the
        /// flag is already set.
        /// </summary>
        public override void Salvar(BoletimColheita boletim)
        {
            base.Salvar(boletim);

            if(boletim.FoiEnviadoParaOServidor == false && _controlePreferencias.GetInformacaoBooleana("IsApontamentoPendente") == false)
            {
                _controlePreferencias.ArmazenaInformacao("IsApontamentoPendente", true);
            }
        }

        private decimal? CalculaProduzaoRealizadaDaOperacaoProgramada(BoletimColheita boletimColheita, decimal? producaoRealizadaAtual)
        {
            if(producaoRealizadaAtual == null)
            {
                producaoRealizadaAtual = 0;
            }

            if(boletimColheita.Codigo != null)
            {
                var boletimColheitaDao = (BoletimColheitaDao)_dao;
                decimal? volumeApontado = boletimColheitaDao.BuscaVolumeApontado(boletimColheita.Codigo.Value);
                if(volumeApontado != null)
                {
                    producaoRealizadaAtual = producaoRealizadaAtual - volumeApontado;
                }
            }
            producaoRealizadaAtual = producaoRealizadaAtual + boletimColheita.VlrVolumeApontado;

            return producaoRealizadaAtual;
        }

        /// <summary>
        /// The key returned by the DAO insert becomes the record's Codigo, which the stops and the
        /// volume lookups use later.
        /// </summary>
        protected override void Insere(BoletimColheita boletim) {
            boletim.Codigo = (int?)_dao.Insere(boletim);
        }

        /// <summary>
        /// Counts the records the DAO still marks for upload; Remover uses this count to decide
        /// whether to clear the pending flag.
        /// </summary>
        public int ContaBoletinsParaUpload() {
            return ((BoletimColheitaDao)_dao).ContaQuantidadeDeBoletinsParaUpload();
        }

        /// <summary>
        /// Clears the DAO's pending marks and then the preference flag, so both show that nothing
        /// is left to upload.
        /// </summary>
        public void RemovePendenciasDeUpload() {
            ((BoletimColheitaDao)_dao).RemovePendenciasDeUpload();
            _controlePreferencias.ArmazenaInformacao("IsApontamentoPendente", false);
        }

        /// <summary>
        /// Sends one record as a one-item list. Battery rule, used by all three upload methods:
        /// above 15% always, above 10% only while charging, otherwise an exception with the
        /// low-battery message. Example: 12% while charging sends; 12% on battery throws.
        /// </summary>
        public void FazUploadDoBoletim(BoletimColheita boletimColheita) {
            if(CrossBattery.Current.RemainingChargePercent > 10)
            { 
                if (CrossBattery.Current.RemainingChargePercent > 15 || CrossBattery.Current.Status.Equals(Plugin.Battery.Abstractions.BatteryStatus.Charging)) {
                    List<BoletimColheita> listaBoletinsEnvioServidor = new List<BoletimColheita>();
                    listaBoletinsEnvioServidor.Add(boletimColheita);
                    Mvx.Resolve<IHubService>().UploadBoletimColheita(listaBoletinsEnvioServidor);
                    return;
                }
            }
            throw new Exception(Resources.AppResource.mensagemErroBateriaBaixa);
        }

        /// <summary>
        /// Resends the records returned by ListaBoletinsParaReenvio for this code, under the same
        /// battery rule; pending marks are not changed.
        /// </summary>
        public void FazReenvioDoBoletim(BoletimColheita boletimColheita) {
            if (CrossBattery.Current.RemainingChargePercent > 10)
            {
                if (CrossBattery.Current.RemainingChargePercent > 15 || CrossBattery.Current.Status.Equals(Plugin.Battery.Abstractions.BatteryStatus.Charging))
                {

                    IList<BoletimColheita> listaBoletinsEnvioServidor = ListaBoletinsParaReenvio(boletimColheita.Codigo);
                    Mvx.Resolve<IHubService>().UploadBoletimColheita(listaBoletinsEnvioServidor);
                    return;
                }
            }
            throw new Exception(Resources.AppResource.mensagemErroBateriaBaixa);
        }

        /// <summary>
        /// Sends every pending record. Pending marks and the flag are cleared only after the upload
        /// call returns, so an exception from it leaves them in place.
        /// </summary>
        public void FazUploadDosBoletins() {
            if (CrossBattery.Current.RemainingChargePercent > 10)
            { 
                if (CrossBattery.Current.RemainingChargePercent > 15 || CrossBattery.Current.Status.Equals(Plugin.Battery.Abstractions.BatteryStatus.Charging))
                {
                    IList<BoletimColheita> listaBoletinsEnvioServidor = ListaBoletinsParaUpload();
                    Mvx.Resolve<IHubService>().UploadBoletimColheita(listaBoletinsEnvioServidor);
                    RemovePendenciasDeUpload();
                    return;
                }
            }
            throw new Exception(Resources.AppResource.mensagemErroBateriaBaixa);
        }

        /// <summary>
        /// Builds the upload list. Each record gets a new device reference made of the device id, a
        /// 14-digit local timestamp to the second and its code, and the reference is also copied
        /// into AuxRefBoletimDispositivo so a resend can restore it.
        /// </summary>
        public IList<BoletimColheita> ListaBoletinsParaUpload() {
            
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;
            BoletimInsumoDao boletimInsumoDao = new BoletimInsumoDao();
            string deviceId = CrossDeviceInfo.Current.Id;
           
            var listaBoletoins = boletimColheitaDao.ListaBoletinsParaUpload();
            
            foreach (BoletimColheita boletimColheita in listaBoletoins)
            {
                StringBuilder refBoletimDispositivo = new StringBuilder();
                refBoletimDispositivo.Append(deviceId);
                refBoletimDispositivo.Append(DateTime.Now.ToString("yyyyMMddHHmmss"));
                refBoletimDispositivo.Append(boletimColheita.Codigo);

                boletimColheita.RefBoletimDispositivo = refBoletimDispositivo.ToString();
                boletimColheita.AuxRefBoletimDispositivo = refBoletimDispositivo.ToString();

                // Stop records also carry their supply entries, with null notes sent as empty
                // text, and the device reference of the production record they belong to.
                if (IsBoletimParada(boletimColheita))
                {
                    var listaBoletimInsumo = boletimInsumoDao.ListaPorCodigoBoletimParada(boletimColheita.Codigo.Value);

                    if (listaBoletimInsumo != null && listaBoletimInsumo.Count > 0)
                    {
                        boletimColheita.ListaBoletinsInsumo = new ObservableCollection<BoletimInsumo>(boletimInsumoDao.ListaPorCodigoBoletimParada(boletimColheita.Codigo.Value));
                        foreach (BoletimInsumo boletimInsumo in boletimColheita.ListaBoletinsInsumo)
                        {
                            if (boletimInsumo.Observacao == null)
                            {
                                boletimInsumo.Observacao = string.Empty;
                            }
                        }
                    }

                    // The parent production record must be in the same list; otherwise First
                    // throws.
                    var bol = listaBoletoins.Where(b => b.Codigo == boletimColheita.CodigoBoletimColheitaOperacao).First();
                    boletimColheita.RefBoletimColheitaDispositivo = bol.RefBoletimDispositivo;
                    if (SessaoUsuario<Usuario>.Usuario.IsLider)
                    {
                        boletimColheita.TipBoletim = "L";
                    }
                    else
                    {
                        boletimColheita.TipBoletim = "O";
                    }
                }

                PreencheCamposVaziosParaUpload(boletimColheita);
            }

            // The new references are written back so they stay stored for later resends.
            boletimColheitaDao.updateRefBoletimDispositivoDosBoletins(listaBoletoins);

            return listaBoletoins;
        }

        /// <summary>
        /// Builds a resend list without making new references: each record's RefBoletimDispositivo
        /// is restored from AuxRefBoletimDispositivo, so the server receives the references of the
        /// first upload again.
        /// </summary>
        public IList<BoletimColheita> ListaBoletinsParaReenvio(int? codigoBoletim) {

            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;
            BoletimInsumoDao boletimInsumoDao = new BoletimInsumoDao();
            string deviceId = CrossDeviceInfo.Current.Id;

            var listaBoletoins = boletimColheitaDao.ListaBoletinsParaReenvio(codigoBoletim);

            foreach (BoletimColheita boletimColheita in listaBoletoins)
            {
                boletimColheita.RefBoletimDispositivo = boletimColheita.AuxRefBoletimDispositivo;

                if (IsBoletimParada(boletimColheita))
                {
                    var listaBoletimInsumo = boletimInsumoDao.ListaPorCodigoBoletimParada(boletimColheita.Codigo.Value);

                    if (listaBoletimInsumo != null && listaBoletimInsumo.Count > 0)
                    {
                        boletimColheita.ListaBoletinsInsumo = new ObservableCollection<BoletimInsumo>(boletimInsumoDao.ListaPorCodigoBoletimParada(boletimColheita.Codigo.Value));
                        foreach (BoletimInsumo boletimInsumo in boletimColheita.ListaBoletinsInsumo)
                        {
                            if (boletimInsumo.Observacao == null)
                            {
                                boletimInsumo.Observacao = string.Empty;
                            }
                        }
                    }

                    // The parent's reference is restored here as well, so the stop gets the right
                    // link whether the parent comes before or after it in the list.
                    var bol = listaBoletoins.Where(b => b.Codigo == boletimColheita.CodigoBoletimColheitaOperacao).First();
                    bol.RefBoletimDispositivo = bol.AuxRefBoletimDispositivo;
                    boletimColheita.RefBoletimColheitaDispositivo = bol.RefBoletimDispositivo;
                    if (SessaoUsuario<Usuario>.Usuario.IsLider)
                    {
                        boletimColheita.TipBoletim = "L";
                    }
                    else
                    {
                        boletimColheita.TipBoletim = "O";
                    }
                }

                PreencheCamposVaziosParaUpload(boletimColheita);
            }
            return listaBoletoins;
        }

        /// <summary>
        /// Fills empty fields with defaults before sending. FlagCtoOperacao is normalised to "N"
        /// when blank and to "S" for any other text; for example "X" becomes "S".
        /// </summary>
        private void PreencheCamposVaziosParaUpload(BoletimColheita boletimColheita) {
            if (boletimColheita.DataOperacao == null) {
                boletimColheita.DataOperacao = DateTime.MinValue;
            }
            if (string.IsNullOrWhiteSpace(boletimColheita.FlagCtoOperacao)) {
                boletimColheita.FlagCtoOperacao = "N";
            }
            else {
                boletimColheita.FlagCtoOperacao = "S";
            }
            if (boletimColheita.Observacao == null) {
                boletimColheita.Observacao = string.Empty;
            }
            if (boletimColheita.FlagHorimetroQuebrado == null) {
                boletimColheita.FlagHorimetroQuebrado = "N";
            }
            if (boletimColheita.NroRecursos == null) {
                boletimColheita.NroRecursos = 0;
            }
            if(boletimColheita.RefBoletimColheitaDispositivo == null) {
                boletimColheita.RefBoletimColheitaDispositivo = string.Empty;
            }
            // This check runs before DataHoraFimOperacao is filled in below, so a record with no
            // end gets an empty end string and then its start time as the end.
            if(boletimColheita.DataHoraFimOperacao == null) {
                boletimColheita.DataHoraFimString = string.Empty;
            }
            if(boletimColheita.VlrVolumeApontado == null) {
                boletimColheita.VlrVolumeApontado = 0;
            }
            if(boletimColheita.QtdProducao == null) {
                boletimColheita.QtdProducao = 0;
            }
            if(boletimColheita.DataHoraFimOperacao == null) {
                boletimColheita.DataHoraFimOperacao = boletimColheita.DataHoraIniOperacao;
            }
            if(boletimColheita.QtdDuracao == null) {
                boletimColheita.QtdDuracao = 0;
            }
        }

        /// <summary>
        /// Creates and saves a started production record for the session user, who is both operator
        /// and typist, dated now. QtdProducao starts at 0, which makes IsProducaoFalsa true until a
        /// quantity is set.
        /// </summary>
        public BoletimColheita IniciaProducao(OperacaoProgramada operacao, Turno turno, Equipamento equipamento, decimal horimetro, FrenteOperacao frenteOperacao) {
            BoletimColheita boletim = new BoletimColheita();
            boletim.DataHoraIniOperacao = DateTime.Now;
            boletim.DataOperacao = DateTime.Now.Date;
            boletim.ObjTurno = turno;
            boletim.ObjEquipamento = equipamento;
            boletim.CodigoOperacaoProgramadaCol = operacao.Codigo;
            boletim.CodigoFrenteOperacao = equipamento.CodigoFrenteOperacao;
            boletim.QtdProducao = 0;
            boletim.ObjFrenteOperacao = frenteOperacao;
            Usuario usuario = SessaoUsuario<Usuario>.Usuario;
            boletim.CodigoFuncionarioDigitador = usuario.CodigoFuncionario;
            boletim.CodigoFuncionarioOperador = usuario.CodigoFuncionario;
            boletim.CodigoUnidadeGestao = operacao.CodigoUnidadeGestao;
            boletim.CodigoUnidade = operacao.CodigoUnidade;
            boletim.NumHorimetroIni = horimetro;
            Salvar(boletim);
            return boletim;
        }

        /// <summary>
        /// Started the same way as a real production record and then saved a second time with the
        /// end hour meter and duration set to 0.
        /// </summary>
        public BoletimColheita IniciaProducaoFalsa(OperacaoProgramada operacao, Turno turno, Equipamento equipamento, FrenteOperacao frenteOperacao)
        {
            BoletimColheita bol = IniciaProducao(operacao, turno, equipamento, 0, frenteOperacao);
            bol.NumHorimetroFim = 0;
            bol.QtdDuracao = 0;
            Salvar(bol);
            return bol;
        }

        /// <summary>
        /// A quantity of exactly 0 marks a record as false production; null does not.
        /// </summary>
        public bool IsProducaoFalsa(BoletimColheita boletimColheita)
        {
            return boletimColheita.QtdProducao == 0;
        }

        /// <summary>
        /// Closes a production record at the current time. Net duration is the elapsed time cut to
        /// whole minutes, less the spans of its stops, stored as hours with 3 decimals. Example: 2
        /// h 30 min 40 s with a 20-minute stop gives 2 h 10 min, or 2.167.
        /// </summary>
        public void FinalizaProducao(BoletimColheita boletimColheita, OperacaoProgramada operacaoProgramada) {
            boletimColheita.DataHoraFimOperacao = DateTime.Now;
            var tempo = ((DateTime)boletimColheita.DataHoraFimOperacao).Subtract((DateTime)boletimColheita.DataHoraIniOperacao);
            // Only days, hours and minutes are kept, so seconds are dropped: a span of 1 day 2 h
            // 30 min 40 s becomes 26 h 30 min.
            tempo = new TimeSpan(tempo.Days, tempo.Hours, tempo.Minutes, 0);
            var listaBoletimParadas = _boletimParadaService.ListaPorCodigoBoletimColheita(boletimColheita.Codigo.Value);

            if (listaBoletimParadas != null && listaBoletimParadas.Count > 0)
            {
                foreach (var bol in listaBoletimParadas)
                {
                    // Every stop of the record must have both an end and a start here, because the
                    // casts take their values directly.
                    TimeSpan tempoParada = ((DateTime)bol.DataHoraFimOperacao).Subtract((DateTime)bol.DataHoraIniOperacao);
                    tempo = tempo.Subtract(tempoParada);
                }
            }
            // The record is then saved through the operation overload, so its volume is also
            // counted in the operation's realized production.
            boletimColheita.QtdDuracao = Math.Round(Convert.ToDecimal(tempo.TotalHours),3);

            this.Salvar(boletimColheita, operacaoProgramada);
        }

        /// <summary>
        /// Returns the DAO's minimum hour meter value for the equipment code.
        /// </summary>
        public decimal GetHorimetroMinimoDoEquipamento(int codigoEquipamento) {
            return ((BoletimColheitaDao)_dao).BuscaHorimetroMinimo(codigoEquipamento);
        }

        public decimal GetHorimetroMinimoDoEquipamento(Equipamento equipamento) {
            return GetHorimetroMinimoDoEquipamento(equipamento.CodigoEquipamento);
        }

        /// <summary>
        /// Collects every failed check into one text and throws a single exception carrying all of
        /// them. Checks run against the current local time.
        /// </summary>
        public void ValidaInicioApontamento(Turno turno, Equipamento equipamento)
        {

            var sb = new StringBuilder();
            DateTime agora = DateTime.Now;

            if (equipamento != null)
            {
                // The equipment is valid from its start date to its end date, both inclusive.
                if (agora.Date.CompareTo(equipamento.DataInicio.Value) < 0 || (equipamento.DataFim.HasValue && agora.Date.CompareTo(equipamento.DataFim.Value) > 0))
                {
                    sb.Append("-");
                    sb.Append(Resources.AppResource.mensagemErroPeriodoEquipamentoInvalido);
                    sb.Append("\n");
                }
            }

            // Shift start and end are placed on today's date, using only their time of day.
            DateTime horaInicial = agora.Date + turno.HoraInicio.Value.TimeOfDay;
            DateTime horaFinal = agora.Date + turno.HoraFim.Value.TimeOfDay;

            // A shift whose end time of day is not after its start crosses midnight: its end moves
            // to the next day, or, before that end after midnight, its start to the day before.
            if (horaFinal <= horaInicial) {
                if (agora < horaFinal) {
                    horaInicial = horaInicial.AddDays(-1);
                }
                else {
                    horaFinal = horaFinal.AddDays(1);
                }
            }

            // The window includes its start and excludes its end: starting exactly at the shift's
            // end time fails.
            if (DateTime.Compare(agora, horaInicial) < 0 || DateTime.Compare(agora, horaFinal) >= 0)
            {
                sb.Append("-");
                sb.Append(Resources.AppResource.mensagemErroTurnoInvalido);
            }

            if(!string.IsNullOrWhiteSpace(sb.ToString())){
                throw new Exception(sb.ToString());
            }
        }
        
        /// <summary>
        /// Chooses the DAO grouping query for the session user; an unlisted grouping value falls
        /// back to grouping by service order.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> ListaBoletinsManuaisAgrupados(AgrupamentoBoletimColheitaType filtroAgrupamento)
        {
            Usuario usuario = SessaoUsuario<Usuario>.Usuario;

            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;

            switch (filtroAgrupamento)
            {
                case AgrupamentoBoletimColheitaType.OrdemServico:
                    return boletimColheitaDao.ListaAgrupadosPorOS(usuario.CodigoFuncionario);
                case AgrupamentoBoletimColheitaType.Talhao:
                    return boletimColheitaDao.ListaAgrupadosPorTalhao(usuario.CodigoFuncionario);
                case AgrupamentoBoletimColheitaType.Operacao:
                    return boletimColheitaDao.ListaAgrupadosPorOperacao(usuario.CodigoFuncionario);
                case AgrupamentoBoletimColheitaType.DataOperacao:
                    return boletimColheitaDao.ListaAgrupadosPorDataOperacao(usuario.CodigoFuncionario);
                case AgrupamentoBoletimColheitaType.FrenteOperacao:
                    return boletimColheitaDao.ListaAgrupadosPorFrenteOperacao(usuario.CodigoFuncionario);
                case AgrupamentoBoletimColheitaType.Turno:
                    return boletimColheitaDao.ListaAgrupadosPorTurno(usuario.CodigoFuncionario);
                default:
                    return boletimColheitaDao.ListaAgrupadosPorOS(usuario.CodigoFuncionario);
            }
        }

        /// <summary>
        /// Keeps only the records that match the filter, and only the groups that have any left.
        /// Text fields are compared without regard to case; the date is matched as dd/MM/yyyy text.
        /// Each kept group is a new group object that keeps the original Agrupador.
        /// </summary>
        public IList<AgrupamentoBoletinsColheita> FiltraAgrupamentos(IList<AgrupamentoBoletinsColheita> listaTodosBoletinsAgrupados, string filtro) {
            List<AgrupamentoBoletinsColheita> listaRetorno = new List<AgrupamentoBoletinsColheita>();
            foreach (AgrupamentoBoletinsColheita agrupamento in listaTodosBoletinsAgrupados)
            {
                var boletimColheitaFiltrados = agrupamento.Where(b => b.OperacaoProgramada.Local.ToLower().Contains(filtro.ToLower()) || b.OperacaoProgramada.DescricaoOperacao.ToLower().Contains(filtro.ToLower()) || b.ObjFrenteOperacao.Descricao.ToLower().Contains(filtro.ToLower()) || b.ObjTurno.Descricao.ToLower().Contains(filtro.ToLower()) || b.DataOperacao.Value.ToString("dd/MM/yyyy").Contains(filtro));
                if (boletimColheitaFiltrados != null && boletimColheitaFiltrados.Count() > 0)
                {
                    var boletimColheitaFiltradosAgrupados = new AgrupamentoBoletinsColheita();
                    boletimColheitaFiltradosAgrupados.Agrupador = agrupamento.Agrupador;
                    boletimColheitaFiltradosAgrupados.AddRange(boletimColheitaFiltrados);
                    listaRetorno.Add(boletimColheitaFiltradosAgrupados);
                }
            }
            return listaRetorno;
        }

        /// <summary>
        /// A record counts as a stop when it has a stop code.
        /// </summary>
        public bool IsBoletimParada(BoletimColheita boletimColheita) {
            return boletimColheita.CodigoParada != null;
        }

        /// <summary>
        /// Loads the user's operational records for the day, drops false production and fills in
        /// the linked objects. The DAO's list is changed in place and returned.
        /// </summary>
        public IList<BoletimColheita> ListaBoletinsStartStopPorUsuarioLogado(DateTime dataApontamento)
        {
            ParadaDao paradaDao = new ParadaDao();
            EquipamentoDao equipamentoDao = new EquipamentoDao();
            TurnoDao turnoDao = new TurnoDao();
            BoletimColheitaDao boletimColheitaDao = (BoletimColheitaDao)this._dao;

            int codigoFuncionario = SessaoUsuario<Usuario>.Usuario.CodigoFuncionario;
            IList<BoletimColheita> listaBoletins = boletimColheitaDao.ListaBoletinsOperacionaisPorFuncionario(codigoFuncionario, dataApontamento);
            for (int contadorBoletim = 0; contadorBoletim < listaBoletins.Count; contadorBoletim++)
            {
                BoletimColheita bolAux = listaBoletins[contadorBoletim];
                if (IsProducaoFalsa(bolAux))
                {
                    listaBoletins.RemoveAt(contadorBoletim);
                    // After RemoveAt the next record moves into this index, so the counter steps
                    // back to test it too; without this, every record that follows a removed one
                    // would be skipped.
                    contadorBoletim--;////NÃO REMOVER
                    continue;
                }

                if (IsBoletimParada(bolAux))
                {
                    // A stop record has no operation of its own, so it takes the operation code of
                    // the production record it points to, which the lookup below then uses.
                    Parada parada = paradaDao.BuscaPorCodigo(listaBoletins[contadorBoletim].CodigoAssocParada);
                    BoletimColheita boletimColheitaOperacao = _dao.BuscaPorCodigo(listaBoletins[contadorBoletim].CodigoBoletimColheitaOperacao);
                    bolAux.ObjParada = parada;
                    bolAux.CodigoOperacaoProgramadaCol = boletimColheitaOperacao.CodigoOperacaoProgramadaCol;
                }

                // Every record kept in the list, stop or production, gets its operation, equipment
                // and shift objects loaded by code.
                OperacaoProgramada operacaoProgramada = _operacaoProgramadaService.BuscaPorCodigo(bolAux.CodigoOperacaoProgramadaCol);
                Equipamento equipamento = equipamentoDao.BuscaPorCodigo(bolAux.CodigoAssocEquipamento);

                Turno turno = turnoDao.BuscaPorCodigo(bolAux.CodigoTurno);

                bolAux.OperacaoProgramada = operacaoProgramada;
                bolAux.ObjEquipamento = equipamento;
                bolAux.ObjTurno = turno;

            }

            return listaBoletins;
        }
    }
}

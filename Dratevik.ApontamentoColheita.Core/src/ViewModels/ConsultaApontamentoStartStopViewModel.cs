/*
 * Shows the logged-in user's start/stop harvest bulletins for a chosen date, with the day's total
 * stop time and total production time, and opens the matching editor when a bulletin is tapped.
 * The constructor creates the bulletin service and sets the date to now. The view then assigns
 * Carregamento and calls PreenchePagina, which loads the list and both totals only when the
 * local-operations preference is set. Tapping a bulletin reloads it by Codigo, serializes it to
 * JSON with the MvvmCross JSON converter, and navigates to the stop tab or to the edit screen.
 */
using System;
using System.Collections.Generic;

using MvvmCross.Core.ViewModels;

using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Util;


namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ConsultaApontamentoStartStopViewModel : MvxViewModel
    {
        /// <summary>
        /// Created once in the constructor; used to load the list, compute both totals, reload a
        /// tapped bulletin and decide its kind.
        /// </summary>
        private BoletimColheitaService _boletimColheitaService;

        /// <summary>
        /// Assigned from outside. PreenchePagina calls Inicia and Finaliza on it when the
        /// preference flag is set, so it must be assigned before then.
        /// </summary>
        public Dratevik.MobileFramework.Core.Util.ICarregamento Carregamento { get; set; }

        private IList<BoletimColheita> _listaBoletinsColheita;
        public IList<BoletimColheita> ListaBoletinsColheita
        {
            get { return _listaBoletinsColheita; }
            set
            {
                _listaBoletinsColheita = value;
                RaisePropertyChanged(() => ListaBoletinsColheita);
            }
        }
       
        /// <summary>
        /// Starts at DateTime.Now from the constructor. PreenchePagina reads .Value, so it must
        /// hold a value whenever the page is filled.
        /// </summary>
        private DateTime? _dataSelecionada;
        public DateTime? DataSelecionada
        {
            get { return _dataSelecionada; }
            set
            {
                _dataSelecionada = value;
                RaisePropertyChanged(() => DataSelecionada);
            }
        }

        /// <summary>
        /// Both totals stay null until PreenchePagina runs with the flag set; their values come
        /// straight from the service for the selected day.
        /// </summary>
        private decimal? _tempoTotalParada;
        public decimal? TempoTotalParada
        {
            get { return _tempoTotalParada; }
            set
            {
                _tempoTotalParada = value;
                RaisePropertyChanged(() => TempoTotalParada);
            }
        }

        private decimal? _tempoTotalProducao;
        public decimal? TempoTotalProducao
        {
            get { return _tempoTotalProducao; }
            set
            {
                _tempoTotalProducao = value;
                RaisePropertyChanged(() => TempoTotalProducao);
            }
        }
        
        /// <summary>
        /// Built on first read and cached, so every binding gets the same command instance.
        /// </summary>
        private MvxCommand<BoletimColheita> _boletimClickCommand;
        public MvxCommand<BoletimColheita> BoletimClickCommand
        {
            get
            {
                if (_boletimClickCommand == null)
                {
                    _boletimClickCommand = new MvxCommand<BoletimColheita>(ExecuteBoletimClickCommand);
                }
                return _boletimClickCommand;
            }
        }
        
        public ConsultaApontamentoStartStopViewModel()
        {
            _boletimColheitaService = new BoletimColheitaService();
            DataSelecionada = DateTime.Now;
        }

        public void PreenchePagina()
        {
            Dratevik.MobileFramework.Core.Util.IControlePreferencias preferencias = MvvmCross.Platform.Mvx.Resolve<Dratevik.MobileFramework.Core.Util.IControlePreferencias>();

            // When the flag is false nothing is loaded, and the list and totals keep their earlier
            // values, which are null on the first call.
            if (preferencias.GetInformacaoBooleana(ConstantesColheita.ExisteOperacoesLocaisKey))
            {
                this.Carregamento.Inicia(Dratevik.ApontamentoColheita.Core.Resources.AppResource.mensagemCarregando);
                // The three service calls run one after another on the caller's thread with the
                // same date, and the loading indicator covers all of them.
                this.ListaBoletinsColheita = _boletimColheitaService.ListaBoletinsStartStopPorUsuarioLogado(this.DataSelecionada.Value);
                this.TempoTotalParada = _boletimColheitaService.CalculaTempoTotalParadaStartStopDoDia(this.DataSelecionada.Value);
                this.TempoTotalProducao = _boletimColheitaService.CalculaTempoTotalProducaoStartStopDoDia(this.DataSelecionada.Value);
                this.Carregamento.Finaliza();
            }
        }

        private void ExecuteBoletimClickCommand(BoletimColheita boletim)
        {
            boletim = _boletimColheitaService.BuscaPorCodigo(boletim.Codigo); //garantindo que está pegando do banco local e não serializado

            // The bulletin travels to the next screen as a JSON string inside the navigation
            // parameter object, not as the object itself.
            string boletimSerializado = MvvmCross.Platform.Mvx.Resolve<MvvmCross.Platform.Platform.IMvxJsonConverter>().SerializeObject(boletim);

            // Stop bulletins open ParadaStartStopTabViewModel; every other bulletin opens
            // ApontamentoStartStopEditViewModel with the same JSON.
            if (_boletimColheitaService.IsBoletimParada(boletim))
            {            
                ShowViewModel<ParadaStartStopTabViewModel>(
                    new ParadaStartStopTabViewModel.ParametrosNavegacao()
                    {
                        BoletimParadaJson = boletimSerializado
                    });
            }
            else
            {
                ShowViewModel<ApontamentoStartStopEditViewModel>(
                    new ApontamentoStartStopEditViewModel.Parametros()
                    {
                        BoletimJson = boletimSerializado
                    });
            }
            
        }
    }
}

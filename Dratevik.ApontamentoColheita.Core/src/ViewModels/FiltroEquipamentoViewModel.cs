/*
 * Lets the user pick a piece of equipment from lists grouped by family, limited to one operation
 * front of the logged-in user. The constructor loads the user's fronts and preselects the first
 * one. PreenchePagina then loads that front's groups on a worker task. The search text filters the
 * groups each time they are read, without changing the stored list. Choosing another front closes
 * the grouping dialog and reloads. Tapping equipment stores it in EquipamentoSelecionado and
 * closes the view model, so the caller reads the choice from that property.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;

using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class FiltroEquipamentoViewModel : MvxViewModel
    {
        private EquipamentoService _service;
        private FrenteOperacaoService _serviceFrente;

        /// <summary>
        /// Optional callback that closes the front-picker dialog; it is invoked before the reload
        /// starts.
        /// </summary>
        public Action FecharDialogAgrupadorAction { get; set; }

        private IList<FrenteOperacao> _filtrosFrente;
        public IList<FrenteOperacao> FiltrosFrente
        {
            get
            {
                return _filtrosFrente;
            }
            set
            {
                _filtrosFrente = value;
                RaisePropertyChanged(() => FiltrosFrente);
            }
        }

        private FrenteOperacao _filtroFrenteSelecionado;
        public FrenteOperacao FiltroFrenteSelecionado
        {
            get
            {
                return _filtroFrenteSelecionado;
            }
            set
            {
                _filtroFrenteSelecionado = value;
                RaisePropertyChanged(() => FiltroFrenteSelecionado);
            }
        }

        /// <summary>
        /// Sole result of the picker; it is set just before Close.
        /// </summary>
        public Equipamento EquipamentoSelecionado { get; set; }

        /// <summary>
        /// Must be assigned before PreenchePagina, which calls Inicia and Finaliza on it.
        /// </summary>
        public Dratevik.MobileFramework.Core.Util.ICarregamento Carregamento { get; set; }

        private string _filtroPesquisa;
        public string FiltroPesquisa
        {
            get
            {
                return _filtroPesquisa;
            }
            set
            {
                _filtroPesquisa = value;
                RaisePropertyChanged(() => FiltroPesquisa);
                // Also raises a change for EquipamentosAgrupados so bound lists re-read the getter
                // and get the newly filtered groups.
                RaisePropertyChanged(() => this.EquipamentosAgrupados);
            }
        }

        private IList<AgrupamentoEquipamento> _equipamentosAgrupados;
        public IList<AgrupamentoEquipamento> EquipamentosAgrupados
        {
            get
            {
                // A null, empty or whitespace-only search returns the stored list itself. Any
                // other text makes the service build a filtered result from the stored list on
                // every read. Because the stored list is left unchanged, clearing the search
                // restores every group.
                if (string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    return _equipamentosAgrupados;
                }
                else
                {
                    return this._service.FiltraEquipamentosAgrupados(_equipamentosAgrupados, this.FiltroPesquisa);
                }
            }
            set
            {
                // Replaces the unfiltered source that the getter filters from.
                _equipamentosAgrupados = value;
                RaisePropertyChanged(() => this.EquipamentosAgrupados);
            }
        }


        private MvxCommand<Equipamento> _equipamentoClickCommand;

        public MvxCommand<Equipamento> EquipamentoClickCommand
        {
            get
            {
                if (_equipamentoClickCommand == null)
                {
                    _equipamentoClickCommand = new MvxCommand<Equipamento>(ExecuteEquipamentoClickCommand);
                }
                return _equipamentoClickCommand;
            }
        }

        private MvxCommand<FrenteOperacao> _filtroFrenteClickCommand;

        public MvxCommand<FrenteOperacao> FiltroFrenteClickCommand
        {
            get
            {
                if (_filtroFrenteClickCommand == null)
                {
                    _filtroFrenteClickCommand = new MvxCommand<FrenteOperacao>(ExecuteFiltroFrenteClickCommand);
                }
                return _filtroFrenteClickCommand;
            }
        }

        public FiltroEquipamentoViewModel()
        {
            _service = new EquipamentoService();
            _serviceFrente = new FrenteOperacaoService();

            // Count is read directly, so the service must return a list. With no fronts, nothing
            // is preselected and PreenchePagina loads an empty list.
            FiltrosFrente = this._serviceFrente.ListaFrentesDoUsuarioLogado();

            if (FiltrosFrente.Count > 0)
            {
                FiltroFrenteSelecionado = FiltrosFrente[0];
            }
        }

        private void ExecuteEquipamentoClickCommand(Equipamento equipamento)
        {
            this.EquipamentoSelecionado = equipamento;
            this.Close(this);
        }

        /// <summary>
        /// An async void handler, because the command expects a void method; the command returns
        /// before the reload finishes.
        /// </summary>
        private async void ExecuteFiltroFrenteClickCommand(FrenteOperacao filtro)
        {
            FiltroFrenteSelecionado = filtro;

            // The null check lets the view model work when no dialog has been wired.
            if (this.FecharDialogAgrupadorAction != null)
            {
                this.FecharDialogAgrupadorAction();
            }

            await PreenchePagina();
        }

        public async Task PreenchePagina()
        {
            this.Carregamento.Inicia(Dratevik.ApontamentoColheita.Core.Resources.AppResource.mensagemCarregando);

            // The service query runs on a thread-pool task, and EquipamentosAgrupados is assigned
            // inside that task.
            await Task.Run(() => {
                if (this.FiltroFrenteSelecionado != null)
                {
                    EquipamentosAgrupados = _service.ListaAgrupadosPorFamilia(this.FiltroFrenteSelecionado.Codigo);
                }
                else
                {
                    // With no front selected, an empty list is used instead of null so the getter
                    // always has a list to return or filter.
                    EquipamentosAgrupados = new List<AgrupamentoEquipamento>();
                }
            });

            this.Carregamento.Finaliza();
        }
    }
}

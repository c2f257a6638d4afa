/*
 * Lets the user pick a field plot from lists grouped by a chosen grouping type, which defaults to
 * Regiao. PreenchePagina asks the scheduled-operation service to group the plots on a worker task,
 * then stores the result once the task is done. The getter for TalhoesAgrupados applies the search
 * text on every read: it matches plot Local values case-insensitively and builds new groups that
 * keep each Agrupador. Choosing a grouping type closes the dialog and reloads. Tapping a plot
 * stores it in TalhaoSelecionado and closes the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;

using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class FiltroTalhaoViewModel : MvxViewModel
    {
        private OperacaoProgramadaService _operacaoProgramadaService;
        /// <summary>
        /// Holds the last full result of PreenchePagina; the same list is also handed to
        /// TalhoesAgrupados.
        /// </summary>
        private IList<AgrupamentoTalhao> _todosTalhoesAgrupados;

        /// <summary>
        /// Sole result of the picker; it is set just before Close.
        /// </summary>
        public Talhao TalhaoSelecionado { get; set; }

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
                // Raises a change for TalhoesAgrupados so its getter runs again with the new
                // search text.
                RaisePropertyChanged(() => TalhoesAgrupados);
            }
        }

        public Action FecharDialogAgrupadoresAction { get; set; }
        public Dratevik.MobileFramework.Core.Util.ICarregamento Carregamento { get; set; }


        private IList<AgrupamentoTalhao> _talhoesAgrupados;
        public IList<AgrupamentoTalhao> TalhoesAgrupados
        {
            get
            {
                // Only null skips filtering. An empty string still goes through the loop, where
                // Contains("") is true for every Local. Each group that has at least one plot is
                // then copied, and empty groups are dropped.
                if (FiltroPesquisa == null)
                {
                    return _talhoesAgrupados;
                }
                else
                {
                    IList<AgrupamentoTalhao> talhoesAgrupadosFiltrado = new List<AgrupamentoTalhao>();

                    foreach (var agrupador in _talhoesAgrupados)
                    {
                        // Both sides are lowercased. For example, a search of "aB" becomes "ab"
                        // and matches a Local of "Fazenda AB-01". The query is deferred, so Count
                        // and AddRange each run it over the group again.
                        var resultado = agrupador.Where(e => e.Local.ToLower().Contains(FiltroPesquisa.ToLower()));

                        if (resultado.Count() > 0)
                        {
                            // A new group is built instead of changing the stored one, so the
                            // unfiltered data stays intact for later searches.
                            var novoAgrupamento = new AgrupamentoTalhao();
                            novoAgrupamento.AddRange(resultado);
                            novoAgrupamento.Agrupador = agrupador.Agrupador;
                            talhoesAgrupadosFiltrado.Add(novoAgrupamento);
                        }                            
                    }

                    return talhoesAgrupadosFiltrado;
                }
            }
            set
            {
                _talhoesAgrupados = value;
                RaisePropertyChanged(() => TalhoesAgrupados);
            }
        }

        public IEnumerable<AgrupamentoTalhaoType> FiltrosAgrupamento
        {
            get
            {
                // Every value of the enum, in declaration order, computed fresh on each read.
                return Enum.GetValues(typeof(AgrupamentoTalhaoType)).Cast<AgrupamentoTalhaoType>();
            }
        }

        private AgrupamentoTalhaoType? _filtroAgrupamentoSelecionado;

        public AgrupamentoTalhaoType? FiltroAgrupamentoSelecionado
        {
            get
            {
                return _filtroAgrupamentoSelecionado;
            }
            set
            {
                _filtroAgrupamentoSelecionado = value;
                RaisePropertyChanged(() => FiltroAgrupamentoSelecionado);
            }
        }

        private MvxCommand<AgrupamentoTalhaoType> _filtroAgrupamentoClickCommand;

        public MvxCommand<AgrupamentoTalhaoType> FiltroAgrupamentoClickCommand
        {
            get
            {
                if (_filtroAgrupamentoClickCommand == null)
                {
                    _filtroAgrupamentoClickCommand = new MvxCommand<AgrupamentoTalhaoType>(ExecuteFiltroAgrupamentoClickCommand);
                }
                return _filtroAgrupamentoClickCommand;
            }
        }

        private MvxCommand<Talhao> _talhaoClickCommand;

        public MvxCommand<Talhao> TalhaoClickCommand
        {
            get
            {
                if (_talhaoClickCommand == null)
                {
                    _talhaoClickCommand = new MvxCommand<Talhao>(ExecuteTalhaoClickCommand);
                }
                return _talhaoClickCommand;
            }
        }

        public FiltroTalhaoViewModel()
        {
            _operacaoProgramadaService = new OperacaoProgramadaService();
            // PreenchePagina reads .Value, so a grouping must be selected before the page is
            // filled.
            FiltroAgrupamentoSelecionado = AgrupamentoTalhaoType.Regiao;
        }


        public async Task PreenchePagina()
        {
            this.Carregamento.Inicia(Dratevik.ApontamentoColheita.Core.Resources.AppResource.mensagemCarregando);

            // The result is captured in a local variable and assigned to the properties only after
            // the await, so the change notifications are raised after the task completes.
            IList<AgrupamentoTalhao> talhoesAgrupados = null;

            await Task.Run(() =>
            {
                talhoesAgrupados = _operacaoProgramadaService.AgrupaTalhoes(FiltroAgrupamentoSelecionado.Value);
            });

            _todosTalhoesAgrupados = talhoesAgrupados;
            TalhoesAgrupados = _todosTalhoesAgrupados;
            this.Carregamento.Finaliza();
        }

        /// <summary>
        /// An async void handler, because the command expects a void method. The dialog is closed
        /// first, and then the plots are regrouped by the new type.
        /// </summary>
        private async void ExecuteFiltroAgrupamentoClickCommand(AgrupamentoTalhaoType filtro)
        {
            FiltroAgrupamentoSelecionado = filtro;

            if (this.FecharDialogAgrupadoresAction != null)
            {
                this.FecharDialogAgrupadoresAction();
            }

            await PreenchePagina();
        }

        private void ExecuteTalhaoClickCommand(Talhao talhao)
        {
            TalhaoSelecionado = talhao;
            // Closing ends the picker; the caller reads the choice from TalhaoSelecionado.
            this.Close(this);
        }
    }
}

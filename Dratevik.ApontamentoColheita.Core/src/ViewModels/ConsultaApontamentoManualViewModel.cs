/*
 * Loads the manual harvest reports grouped by the selected grouping type. Each report gets its
 * programmed operation, shift and operating front, looked up by code, and the groups are exposed
 * for a list filtered by search text. Choosing a grouping through FiltroAgrupamentoClickCommand
 * closes the grouping dialog and reloads through PreenchePagina. Tapping a report reads it again
 * by code and opens ApontamentoManualTabViewModel with it serialized as JSON. The view must set
 * Carregamento before PreenchePagina runs.
 */
using MvvmCross.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using MvvmCross.Platform;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Platform.Platform;
using Dratevik.ApontamentoColheita.Core.Resources;
using System.Linq;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ConsultaApontamentoManualViewModel : MvxViewModel , IViewModelPesquisa
    {
        public ICarregamento Carregamento { get; set; }

        public IDialogAlerta DialogAlerta { get; set; }

        public Action FechaDialogAgrupamentoAction { get; set; }

        /// <summary>
        /// Builds a new list of every value of the enum on each read, for the grouping choices.
        /// </summary>
        public IEnumerable<AgrupamentoBoletimColheitaType> FiltrosAgrupamento => Enum.GetValues(typeof(AgrupamentoBoletimColheitaType)).Cast<AgrupamentoBoletimColheitaType>().ToList();

        AgrupamentoBoletimColheitaType? _filtroAgrupamentoSelecionado;
        public AgrupamentoBoletimColheitaType? FiltroAgrupamentoSelecionado
        {
            get { return _filtroAgrupamentoSelecionado; }
            set
            {
                _filtroAgrupamentoSelecionado = value;
                RaisePropertyChanged(() => FiltroAgrupamentoSelecionado);
            }
        }

        private BoletimColheitaService _boletimColheitaService;
        private OperacaoProgramadaService _operacaoProgramadaService;
        private FrenteOperacaoService _frenteOperacaoService;
        private TurnoService _turnoService;

        /// <summary>
        /// Holds the latest load result. After each load, _listaBoletinsAgrupados refers to this
        /// same list, and the getter below filters it.
        /// </summary>
        IList<AgrupamentoBoletinsColheita> _todosBoletinsAgrupados;
        IList<AgrupamentoBoletinsColheita> _listaBoletinsAgrupados;
        public IList<AgrupamentoBoletinsColheita> ListaBoletinsAgrupados
        {
            get
            {
                var boletinsAgrupados = _listaBoletinsAgrupados;

                // Filtering runs on every read rather than on assignment. The stored list
                // therefore keeps all groups, and clearing the search text shows them all again.
                if (!string.IsNullOrWhiteSpace(FiltroPesquisa))
                    boletinsAgrupados = _boletimColheitaService.FiltraAgrupamentos(boletinsAgrupados, FiltroPesquisa);

                return boletinsAgrupados;
            }
            set
            {
                _listaBoletinsAgrupados = value;
                RaisePropertyChanged(() => ListaBoletinsAgrupados);
            }
        }

        private string _filtroPesquisa;
        public string FiltroPesquisa
        {
            get { return _filtroPesquisa; }
            set
            {
                _filtroPesquisa = value;
                // Raising the change for ListaBoletinsAgrupados, not for this property, makes the
                // bound list re-read the getter, which applies the new text.
                RaisePropertyChanged(() => ListaBoletinsAgrupados);
            }
        }

        public ConsultaApontamentoManualViewModel() : base()
        {
            _boletimColheitaService = new BoletimColheitaService();
            _operacaoProgramadaService = new OperacaoProgramadaService();
            _turnoService = new TurnoService();
            _frenteOperacaoService = new FrenteOperacaoService();

            // PreenchePagina reads .Value, so the selection must be non-null before a load. This
            // default gives the first load a value.
            FiltroAgrupamentoSelecionado = AgrupamentoBoletimColheitaType.OrdemServico;
        }

        public async void PreenchePagina()
        {
            // Chama a tela de carregamento
            Carregamento.Inicia(AppResource.mensagemCarregando);

			// Coleta os dados
			await Task.Run(() =>
			{
				// Only the service call runs on a worker thread. The lookups below run after the
				// await, three service calls for each report.
				_todosBoletinsAgrupados = _boletimColheitaService.ListaBoletinsManuaisAgrupados(FiltroAgrupamentoSelecionado.Value);
			});

			// A null or empty result skips the lookups but is still assigned below, replacing
			// whatever list was shown.
			if (_todosBoletinsAgrupados != null && _todosBoletinsAgrupados.Count > 0)
			{
				foreach (var grupo in _todosBoletinsAgrupados)
				{
					foreach (var boletim in grupo)
					{
						var op = _operacaoProgramadaService.BuscaPorCodigo(boletim.CodigoOperacaoProgramadaCol);
						var turno = _turnoService.BuscaPorCodigo(boletim.CodigoTurno);
						var frente = _frenteOperacaoService.BuscaPorCodigo(boletim.CodigoFrenteOperacao);

						boletim.OperacaoProgramada = op;
						boletim.ObjTurno = turno;
						boletim.ObjFrenteOperacao = frente;
					}
				}
			}

			// Seta no Grid
			ListaBoletinsAgrupados = _todosBoletinsAgrupados;

			Carregamento.Finaliza();
		}

        MvxCommand<AgrupamentoBoletimColheitaType> _filtroAgrupamentoClickCommand;
        public MvxCommand<AgrupamentoBoletimColheitaType> FiltroAgrupamentoClickCommand
        {
            get
            {
                return _filtroAgrupamentoClickCommand ??
                    (_filtroAgrupamentoClickCommand = new MvxCommand<AgrupamentoBoletimColheitaType>(ExecuteFiltroAgrupamentoClickCommand));
            }
        }

        void ExecuteFiltroAgrupamentoClickCommand(AgrupamentoBoletimColheitaType filtroAgrupamento)
        {
            FiltroAgrupamentoSelecionado = filtroAgrupamento;
            
            FechaDialogAgrupamentoAction?.Invoke();

            // PreenchePagina is async void, so this returns before the reload finishes.
            PreenchePagina();
        }

        MvxCommand<BoletimColheita> _boletimClickCommand;
        public MvxCommand<BoletimColheita> BoletimClickCommand
        {
            get { return _boletimClickCommand ?? (_boletimClickCommand = new MvxCommand<BoletimColheita>(ExecuteBoletimClickCommand)) ; }
        }

        void ExecuteBoletimClickCommand(BoletimColheita boletimColheita)
        {
            // The tapped item is replaced by what the service returns for its Codigo, so the JSON
            // is built from that result, not from the list item.
            boletimColheita = _boletimColheitaService.BuscaPorCodigo(boletimColheita.Codigo);

            var jsonConverter = Mvx.Resolve<IMvxJsonConverter>();

            var parametro = new ApontamentoManualTabViewModel.Parametros()
            {
                BoletimColheitaJson = jsonConverter.SerializeObject(boletimColheita),
            };

            ShowViewModel<ApontamentoManualTabViewModel>(parametro);
        }
    }
}

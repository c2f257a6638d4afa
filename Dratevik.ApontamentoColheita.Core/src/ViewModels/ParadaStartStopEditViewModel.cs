/*
 * Lets the user choose the stoppage reason of the parent stoppage record from a grouped list
 * narrowed by a text filter. PreenchePagina loads the groups for the equipment family and selects
 * the stoppage whose association code matches the record. It then writes that stoppage back to the
 * parent record. A click sets a new stoppage on the parent and empties the materials tab's list.
 * It then closes the selection dialog and asks the view to refresh the add-material button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using System.Collections.ObjectModel;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ParadaStartStopEditViewModel : MvxViewModel
    {
        private ParadaService _paradaService;
		

		/// <summary>
		/// Both actions are set by the view and called with null-conditional invocation, so either
		/// may be left unset.
		/// </summary>
		public Action FechaDialogSelecaoAction { get; set; }
		public Action AtualizaBotaoAddInsumo { get; set; }

        private ParadaStartStopTabViewModel _viewModelPai;
        public ParadaStartStopTabViewModel ViewModelPai
        {
            get { return _viewModelPai; }
            set
            {
                _viewModelPai = value;
                RaisePropertyChanged(() => ViewModelPai);
            }
        }

		private string _filtroPesquisa;
        public string FiltroPesquisa
        {
            get { return _filtroPesquisa; }
            set
            {
                _filtroPesquisa = value;
                RaisePropertyChanged(() => FiltroPesquisa);
				// The grouped list is raised as well, since its getter applies the filter.
				RaisePropertyChanged(() => ListaParadasAgrupadas);
            }
        }

        private IList<AgrupamentoParada> _listaParadasAgrupadas;
        public IList<AgrupamentoParada> ListaParadasAgrupadas
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    return _listaParadasAgrupadas;
                }

                // Filtering is delegated to the service and the stored groups are left untouched,
                // so clearing the filter brings back the full list.
                return _paradaService.FiltraAgrupamentos(_listaParadasAgrupadas, FiltroPesquisa);
            }

            set
            {
                _listaParadasAgrupadas = value;
                RaisePropertyChanged(() => ListaParadasAgrupadas);
            }
        }

        private Parada _paradaSelecionada;		
		public Parada ParadaSelecionada
        {
            get { return _paradaSelecionada; }
            set
            {
                _paradaSelecionada = value;
                RaisePropertyChanged(() => ParadaSelecionada);
            }
        }

        private MvxCommand<Parada> _paradaClickCommand;
        public MvxCommand<Parada> ParadaClickCommand
        {
            get
            {
                if (_paradaClickCommand == null)
                {
                    _paradaClickCommand = new MvxCommand<Parada>(ExecuteParadaClickCommand);
                }
                return _paradaClickCommand;
            }
        }

        public ParadaStartStopEditViewModel()
        {
            _paradaService = new ParadaService();
        }

        public void PreenchePagina()
        {
            ListaParadasAgrupadas = _paradaService.ListaParadasAgrupadas(ViewModelPai.Equipamento.CodigoFamiliaEquipamento);

            // Flattens all groups and takes the stoppage matching the record's association code;
            // First throws if none matches.
            ParadaSelecionada = ListaParadasAgrupadas.SelectMany(agrupamento => agrupamento.Where(parada => parada.CodigoAssocParadaFamiliaEquip == ViewModelPai.BoletimParada.CodigoAssocParada)).First();

            // The parent now holds this stoppage, whose CodigoParada the materials screens use to
            // list materials.
            ViewModelPai.BoletimParada.ObjParada = ParadaSelecionada;
        }

        private void ExecuteParadaClickCommand(Parada parada)
        {
            // The parent record takes the new stoppage at once, so the materials tab uses its
            // code.
            ParadaSelecionada = parada;
            ViewModelPai.BoletimParada.ObjParada = parada;
            // The materials tab may not exist yet. When it does, its records are replaced by an
            // empty collection, since materials are listed per stoppage code.
            if (ViewModelPai.TabInsumosViewModel != null)
                ViewModelPai.TabInsumosViewModel.BoletinsInsumo = new ObservableCollection<BoletimInsumo>();
			FechaDialogSelecaoAction?.Invoke();
			// The button refresh runs after the dialog has closed and the parent holds the new
			// stoppage.
			AtualizaBotaoAddInsumo?.Invoke();
        }
    }
}

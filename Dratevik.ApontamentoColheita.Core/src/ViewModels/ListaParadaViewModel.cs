/*
 * Shows stops grouped by ParadaService for one equipment family and lets the user narrow them with
 * a search text. PreenchePagina loads the groups. FiltroPesquisa holds the search text, and the
 * ListaParadasAgrupadas getter applies it on every read. A tap on a stop or a material through the
 * two commands stores the item in ParadaSelecionada or MaterialSelecionado and closes this view
 * model, so the caller reads whichever selection was set.
 */
using System;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
    using Dratevik.ApontamentoColheita.Core.Service;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;

    public class ListaParadaViewModel : MvxViewModel
    {
        /// <summary>
        /// Created in the constructor and used both to load the groups and to filter them, so it
        /// exists before any property is read.
        /// </summary>
        private ParadaService _paradaService;
        /// <summary>
        /// Holds the unfiltered groups; only the setter writes it, and filtering never overwrites
        /// it.
        /// </summary>
        private IList<AgrupamentoParada> _listaParadasAgrupadas;
        private string _filtroPesquisa;
        private IList<Material> _listaMateriais;
        private MvxCommand<Parada> _paradaClickCommand;
        private MvxCommand<Material> _materialClickCommand;

        public Parada ParadaSelecionada { get; set; }
        public Material MaterialSelecionado { get; set; }
        public Action AbreDialogMateriaisAction { get; set; }

        public IList<AgrupamentoParada> ListaParadasAgrupadas
        {
            get
            {
                // Filtering starts from the full list kept in the backing field on every read, so
                // clearing the filter brings the full list back.
                if (!string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    // The filtered result is computed fresh on each read and is not stored, so
                    // repeated reads with the same text repeat the filtering work.
                    return _paradaService.FiltraAgrupamentos(_listaParadasAgrupadas, FiltroPesquisa);
                }
                return _listaParadasAgrupadas;
            }
            set
            {
                _listaParadasAgrupadas = value;
                this.RaisePropertyChanged<IList<AgrupamentoParada>>(() => this.ListaParadasAgrupadas);
            }
        }

        public string FiltroPesquisa
        {
            get
            {
                return _filtroPesquisa;
            }
            set
            {
                _filtroPesquisa = value;

                this.RaisePropertyChanged<string>(() => this.FiltroPesquisa);
                // Raising a change for the list as well as the text makes bound views re-read the
                // getter, which is what applies the new filter; without it the list would keep
                // showing the old result.
                this.RaisePropertyChanged<IList<AgrupamentoParada>>(() => this.ListaParadasAgrupadas);
            }
        }

        public IList<Material> ListaMateriais
        {
            get
            {
                return _listaMateriais;
            }
            set
            {
                _listaMateriais = value;
                this.RaisePropertyChanged<IList<Material>>(() => this.ListaMateriais);
            }
        }

        public MvxCommand<Parada> ParadaClickCommand
        {
            get
            {
                if (_paradaClickCommand == null)
                {
                    _paradaClickCommand = new MvxCommand<Parada>(this.ExecuteParadaClickCommand);
                }
                return _paradaClickCommand;
            }
        }

        public MvxCommand<Material> MaterialClickCommand
        {
            get
            {
                if (_materialClickCommand == null)
                {
                    _materialClickCommand = new MvxCommand<Material>(this.ExecuteMaterialClickCommand);
                }
                return _materialClickCommand;
            }
        }

        public ListaParadaViewModel()
        {
            _paradaService = new ParadaService();
        }

        private void ExecuteMaterialClickCommand(Material material)
        {
            this.MaterialSelecionado = material;
            // Close comes after the selection is stored, so code that runs when this view model
            // closes sees the chosen material.
            this.Close(this);
        }

        private void ExecuteParadaClickCommand(Parada parada)
        {
            this.ParadaSelecionada = parada;
            this.Close(this);
        }

        /// <summary>
        /// Must run before the list shows anything; until then the backing list is null.
        /// </summary>
        public void PreenchePagina(int codigoFamiliaEquipamento)
        {
            ListaParadasAgrupadas = _paradaService.ListaParadasAgrupadas(codigoFamiliaEquipamento);
        }

    }
}

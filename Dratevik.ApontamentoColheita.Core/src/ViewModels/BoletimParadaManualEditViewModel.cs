/*
 * Edits the stop type, times and hour-meter readings of a manual stop record held by a parent
 * ParadaInsumoViewModel. The constructor loads the grouped stop list for the equipment family of
 * the current manual appointment. PreencherPagina then copies the parent's record into the
 * bindable properties. Choosing a stop writes it straight onto that shared record, and a search
 * filter narrows the grouped list on each read without replacing the stored list. Switching from
 * one chosen stop to another clears the record's input list and the input tab, and the save
 * command only closes the view.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class BoletimParadaManualEditViewModel : MvxViewModel
    {
        #region Fields


        private ParadaService _paradaService;
        private string _horaInicio;
        private string _horaFim;
        private decimal? _horimetroInicio;
        private decimal? _horimetroFim;
        private BoletimParada _boletim;
        private string _filtroPesquisa;
        //Usado para guardar a lista sem o filtro de pesquisa 
        private IList<AgrupamentoParada> _listaParadasAgrupadas;

        private Parada _selectedParada;
        private IMvxCommand _salvarCommand;
        #endregion

        #region Construtor
        public BoletimParadaManualEditViewModel()
        {
            _paradaService = new ParadaService();
            // The equipment comes from the static
            // ApontamentoManualTabViewModel.BoletimApontamento, so that appointment and its
            // ObjEquipamento must already be set when this view model is built.
            this.ListaParadasAgrupadas = _paradaService.ListaParadasAgrupadas(ApontamentoManualTabViewModel.BoletimApontamento.ObjEquipamento.CodigoFamiliaEquipamento);
        }
        #endregion

        #region Propriedades

        //Propriedade que ira fechar o Alert Dialog
        public Action FechaDialogSelecaoAction { get; set; }

        //Propriedade que serve para atualizar o botão de adicionar insumo quando uma parada nova for selecionada
        public Action AtualizaBotaoAddInsumo { get; set; }
        public ParadaInsumoViewModel ViewModelPai { get; set; }
        public string HoraInicio
        {
            get
            {
                return _horaInicio;
            }
            set
            {
                _horaInicio = value;
                RaisePropertyChanged(() => HoraInicio);
            }
        }
        public string HoraFim
        {
            get
            {
                return _horaFim;
            }

            set
            {
                _horaFim = value;
                RaisePropertyChanged(() => HoraFim);
            }
        }
        public decimal? HorimetroInicio
        {
            get
            {
                return _horimetroInicio;
            }
            set
            {
                _horimetroInicio = value;
                RaisePropertyChanged(() => HorimetroInicio);
            }
        }
        public decimal? HorimetroFim
        {
            get
            {
                return _horimetroFim;
            }
            set
            {
                _horimetroFim = value;
                RaisePropertyChanged(() => HorimetroFim);
            }
        }
        public BoletimParada BoletimParada
        {
            get
            {
                return _boletim;
            }
            set
            {
                _boletim = value;
                RaisePropertyChanged(() => BoletimParada);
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
                RaisePropertyChanged(() => FiltroPesquisa);
                // The list is raised as well so that bound views read it again through the getter,
                // which applies the new filter.
                RaisePropertyChanged(() => ListaParadasAgrupadas);
            }
        }

        public IList<AgrupamentoParada> ListaParadasAgrupadas
        {
            get
            {
                // A null, empty or whitespace filter returns the full stored list; any other
                // filter is handed to the service on every read, and _listaParadasAgrupadas itself
                // is never narrowed.
                if (string.IsNullOrWhiteSpace(this.FiltroPesquisa))
                {
                    return _listaParadasAgrupadas;
                }
                return _paradaService.FiltraAgrupamentos(_listaParadasAgrupadas, this.FiltroPesquisa);
            }
            set
            {
                _listaParadasAgrupadas = value;
                RaisePropertyChanged(() => ListaParadasAgrupadas);
            }
        }
        public Parada SelectedParada
        {
            get
            {
                return _selectedParada;
            }
            set
            {
                // Inputs are dropped only when a stop was already chosen and a different one
                // arrives; the first selection from null keeps them, as when PreencherPagina
                // restores the saved stop. BoletimParada must be set before any assignment,
                // because the next lines write to it.
                if (_selectedParada != null && _selectedParada != value)
                {
                    this.BoletimParada.ListaBoletinsInsumo = null;
                }
                _selectedParada = value;
                this.BoletimParada.ObjParada = value;
                RaisePropertyChanged(() => SelectedParada);
                // Lets the view refresh the add-input button, whose state depends on the newly
                // selected stop.
                AtualizaBotaoAddInsumo?.Invoke();
            }
        }



        #endregion

        #region Metodos

        public void PreencherPagina()
        {
            // The parent's record object is shared rather than copied, so later selections land on
            // ViewModelPai.BoletimParada; ViewModelPai must be assigned before this call.
            this.BoletimParada = ViewModelPai.BoletimParada;
            if (BoletimParada.ObjParada != null)
            {
                // The groups are flattened and the first Parada whose CodigoParada matches the
                // saved one is taken. The selected item is therefore the instance from the list,
                // not the deserialized copy. If no group holds that code, SelectedParada becomes
                // null and the setter writes null into ObjParada.
                this.SelectedParada = ListaParadasAgrupadas
                    .SelectMany((AgrupamentoParada listaParadas) => listaParadas, (listaParadas, parada) => new
                        {
                            listaParadas,
                            parada
                        })
                    .Where((a) => this.BoletimParada.ObjParada.CodigoParada == a.parada.CodigoParada)
                    .Select((a) => a.parada).FirstOrDefault();
            }
            if (BoletimParada != null)
            {
                if (BoletimParada.DataHoraIniOperacao.HasValue)
                {
                    // Times are shown in 24-hour HH:mm form, so 14:05:30 becomes "14:05". A record
                    // with no value leaves the field as it was.
                    this.HoraInicio = BoletimParada.DataHoraIniOperacao.Value.ToString("HH:mm");
                }
            }

            if (BoletimParada != null)
            {
                if (BoletimParada.DataHoraFimOperacao.HasValue)
                {
                    this.HoraFim = BoletimParada.DataHoraFimOperacao.Value.ToString("HH:mm");
                }
            }
            if (BoletimParada != null)
            {
                if (BoletimParada.NumHorimetroIni.HasValue)
                {
                    // Hour-meter readings are copied only when present; a missing reading keeps
                    // the current property value.
                    this.HorimetroInicio = BoletimParada.NumHorimetroIni.Value;
                }
            }
            if (BoletimParada != null)
            {
                if (BoletimParada.NumHorimetroFim.HasValue)
                {
                    this.HorimetroFim = BoletimParada.NumHorimetroFim.Value;
                }
            }
        }
        #endregion

        #region Commandos

        public IMvxCommand SalvarCommand
        {
            get
            {
                if (_salvarCommand == null)
                {
                    _salvarCommand = new MvxCommand(ExecuteSalvarCommand);
                }
                return _salvarCommand;
            }
        }

        void ExecuteSalvarCommand()
        {
            // Closing is the whole save; the chosen stop is already on the shared record through
            // SelectedParada.
            Close(this);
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

        void ExecuteParadaClickCommand(Parada parada)
        {
            // This is computed before the assignment, because afterwards SelectedParada already
            // equals parada. A first pick from null counts as no change.
            bool trocouParada = this.SelectedParada != null && this.SelectedParada != parada;
            this.SelectedParada = parada;
            // The input tab is cleared only when a chosen type changed, in step with SelectedParada,
            // which then set the record's input list to null.
            if(trocouParada && this.ViewModelPai.TabInsumoViewModel != null && this.ViewModelPai.TabInsumoViewModel.BoletinsInsumo != null)
            {
                // A fresh empty collection replaces the tab's inputs. This only happens when the
                // tab already had a collection.
                this.ViewModelPai.TabInsumoViewModel.BoletinsInsumo = new System.Collections.ObjectModel.ObservableCollection<BoletimInsumo>();
            }
            //Fecha Dialog
            this.FechaDialogSelecaoAction?.Invoke();
        }
        #endregion
    }
}

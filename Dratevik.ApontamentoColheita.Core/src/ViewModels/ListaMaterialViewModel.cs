/*
 * Lists the materials for one stop code and hands the one the user taps back to whoever opened the
 * list. The constructor loads the list once through MaterialService.Listar. A tap on
 * MaterialClickCommand stores the material in MaterialSelecionado and then runs CloseAction, so
 * the caller can read the selection once the view closes.
 */
using System;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using Dratevik.ApontamentoColheita.Core.Service;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Platform.WeakSubscription;

    public class ListaMaterialViewModel : MvxViewModel
    {
        private IList<Material> _listaMateriais;
        private MvxCommand<Material> _materialClickCommand;

        public Material MaterialSelecionado { get; set; }
        public Action CloseAction { get; set; }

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

        public MvxCommand<Material> MaterialClickCommand
        {
            get
            {
                // The command is built on first read and then reused, so every binding gets the
                // same instance.
                if (_materialClickCommand == null)
                {
                    _materialClickCommand = new MvxCommand<Material>(this.ExecuteMaterialClickCommand);
                }
                return _materialClickCommand;
            }
        }

        public ListaMaterialViewModel(Int32 CodigoParada)
        {
            MaterialService materialService = new MaterialService();
            ListaMateriais = materialService.Listar(CodigoParada);
        }

        private void ExecuteMaterialClickCommand(Material material)
        {
            // The selection is stored before CloseAction runs, so a close handler that reads
            // MaterialSelecionado already sees the tapped material.
            this.MaterialSelecionado = material;
            // When CloseAction is not set, the selection is still stored but nothing closes.
            this.CloseAction?.Invoke();
        }
    }
}

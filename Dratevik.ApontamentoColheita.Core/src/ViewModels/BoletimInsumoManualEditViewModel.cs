/*
 * Edits one BoletimInsumo. Init loads the Material list for a CodigoParada, then either
 * deserializes an existing record, along with its list position, or starts a new one. Picking a
 * material through MaterialClickCommand copies it onto the record and runs
 * FecharDialogSelecaoMaterial. SalvarCommand checks the input, sets CodigoUnidadeInsumo and
 * publishes an InsumoEditMessage that BoletimInsumoManualViewModel applies to its list. It then
 * closes the view model. Init must run before any selection or save, because both write to
 * BoletimInsumo.
 */
namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using Dratevik.ApontamentoColheita.Core.Resources;
    using Dratevik.ApontamentoColheita.Core.Service;
    using Dratevik.MobileFramework.Core.Views.Dialogs;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Platform;
    using MvvmCross.Plugins.Messenger;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class BoletimInsumoManualEditViewModel : MvxViewModel
    {
        #region [ Variaveis ]

        /// <summary>
        /// Created in the constructor and used only by Init to list the materials for the parada.
        /// </summary>
        MaterialService _materialService;
        IMvxMessenger _messenger;
        /// <summary>
        /// Stays null for a new record and is set only on the edit path in Init. It goes back in
        /// the message, so the receiver replaces that index instead of appending.
        /// </summary>
        int? _posicaoBoletimNaLista;

        string _filtroPesquisaMaterial;
        BoletimInsumo _boletimInsumo;
        IList<Material> _materiais;
        Material _selectedMaterial;

        #endregion

        #region [ Propriedades ]
        public IDialogErro DialogErro { get; set; }

        public Action FecharDialogSelecaoMaterial { get; set; }

        /// <summary>
        /// The setter also raises Materiais, because the Materiais getter filters on this text and
        /// the bound list would not refresh otherwise.
        /// </summary>
        public string FiltroPesquisaMaterial
        {
            get { return _filtroPesquisaMaterial; }
            set
            {
                _filtroPesquisaMaterial = value;
                RaisePropertyChanged(() => FiltroPesquisaMaterial);
                RaisePropertyChanged(() => Materiais);
            }
        }
        public BoletimInsumo BoletimInsumo
        {
            get { return _boletimInsumo; }
            set
            {
                _boletimInsumo = value;
                RaisePropertyChanged(() => BoletimInsumo);
            }
        }
        public IList<Material> Materiais
        {
            get
            {
                // A blank or whitespace filter returns the stored list itself. Any other filter
                // builds a new list on each read.
                if (string.IsNullOrWhiteSpace(FiltroPesquisaMaterial))
                {
                    return _materiais;
                }

                // The match ignores case because both sides are lowercased, so a filter of "ABC"
                // keeps a Descricao of "xabcx".
                return _materiais
                        .Where(material => material.Descricao.ToLower().Contains(FiltroPesquisaMaterial.ToLower()))
                        .ToList();
            }
            set
            {
                _materiais = value;
                RaisePropertyChanged(() => Materiais);
            }
        }
        /// <summary>
        /// The setter expects a non-null value, since it reads value.CodigoMaterial. It also
        /// expects BoletimInsumo to be assigned already, which is why Init sets BoletimInsumo
        /// before SelectedMaterial.
        /// </summary>
        public Material SelectedMaterial
        {
            get { return _selectedMaterial; }
            set
            {
                _selectedMaterial = value;

                // Both the code and the Material instance are written onto the record being
                // edited, so the saved BoletimInsumo carries the chosen material.
                BoletimInsumo.CodigoMaterial = value.CodigoMaterial;
                BoletimInsumo.ObjMaterial = value;
                RaisePropertyChanged(() => SelectedMaterial);
            }
        }
        #endregion

        #region Commands
        IMvxCommand _salvarCommand;
        public IMvxCommand SalvarCommand
        {
            get
            {
                // The checks, which open the error dialog, run when the save is tapped, not when
                // CanExecute is queried.
                _salvarCommand = _salvarCommand ?? new MvxCommand(ExecuteSalvarCommand);
                return _salvarCommand;
            }
        }

        MvxCommand<Material> _materialClickCommand;
        public MvxCommand<Material> MaterialClickCommand
        {
            get
            {
                _materialClickCommand = _materialClickCommand ?? new MvxCommand<Material>(ExecuteMaterialClickCommand);
                return _materialClickCommand;
            }
        }
        #endregion

        #region [ Construtores ]
        /// <summary>
        /// DialogErro is resolved from the Mvx container but has a public setter, so it can be
        /// replaced after construction.
        /// </summary>
        public BoletimInsumoManualEditViewModel(IMvxMessenger messenger)
        {
            _materialService = new MaterialService();
            _messenger = messenger;
            DialogErro = Mvx.Resolve<IDialogErro>();
        }

        public void Init(ParametrosInicializacao parametrosInicializacao)
        {
            // CodigoParada must be a numeric string, since int.Parse throws on anything else.
            int codigoParada = int.Parse(parametrosInicializacao.CodigoParada);
            Materiais = _materialService.Listar(codigoParada);

            // A non-blank BoletimInsumoJson selects the edit path. Anything else starts a fresh
            // BoletimInsumo with no position.
            if (!string.IsNullOrWhiteSpace(parametrosInicializacao.BoletimInsumoJson))
            {
                BoletimInsumo = Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<BoletimInsumo>(parametrosInicializacao.BoletimInsumoJson);
                // The material has to be in the list for this parada, or First throws. Assigning
                // it through SelectedMaterial replaces the deserialized ObjMaterial with the
                // list's own instance.
                SelectedMaterial = Materiais.Where(p => p.CodigoMaterial.Equals(BoletimInsumo.ObjMaterial.CodigoMaterial)).First();
                // The position arrives as a string, for example "2", and is parsed to 2 for the
                // reply message.
                _posicaoBoletimNaLista = int.Parse(parametrosInicializacao.PosicaoBoletimNaLista);
            }
            else
            {
                BoletimInsumo = new BoletimInsumo();
            }
        }
        #endregion

        #region [ Métodos ]
        /// <summary>
        /// Runs the checks, shows any failures in DialogErro and returns whether saving may go on.
        /// Each failure adds a "- " line, so a record with no material and QtdUtilizada 0 shows
        /// both lines in one dialog.
        /// </summary>
        private bool CanExecuteSalvarCommand()
        {
            StringBuilder erros = new StringBuilder();
            if (SelectedMaterial == null)
            {
                erros.Append("- ");
                erros.Append(AppResource.mensagemSelecioneUmMaterial);
                erros.Append("\n");
            }
            // Zero and negative quantities are both rejected.
            if (BoletimInsumo.QtdUtilizada <= 0)
            {
                erros.Append("- ");
                erros.Append(AppResource.mensagemQuantidadeMenorQueZero);
                erros.Append("\n");
            }

            var mensagem = erros.ToString();
            if (!string.IsNullOrWhiteSpace(mensagem))
            {
                this.DialogErro.Abre(AppResource.tituloErro.ToUpper(), mensagem);
                return false;
            }
            return true;
        }

        private void ExecuteSalvarCommand()
        {
            if (!CanExecuteSalvarCommand())
                return;

            // The unit is taken at save time from the static OperacaoProgramada on
            // ApontamentoManualTabViewModel, not from the chosen material.
            BoletimInsumo.CodigoUnidadeInsumo = ApontamentoManualTabViewModel.OperacaoProgramada.CodigoUnidade;

            // The message carries this view model, the position (null for a new record) and the
            // edited instance.
            var mensagemParametros = new ParametrosNavegacao.InsumoEditMessage(this, _posicaoBoletimNaLista, BoletimInsumo);
            _messenger.Publish(mensagemParametros);

            // Publishing happens before Close, so the list is updated before this screen goes
            // away.
            this.Close(this);
        }

        private void ExecuteMaterialClickCommand(Material material)
        {
            SelectedMaterial = material;
            // The null-conditional call makes this a no-op when no view has set the close action.
            FecharDialogSelecaoMaterial?.Invoke();
        }

        /// <summary>
        /// Init parses CodigoParada and PosicaoBoletimNaLista from these strings.
        /// </summary>
        public class ParametrosInicializacao
        {
            public string CodigoParada { get; set; }
            public string BoletimInsumoJson { get; set; }
            public string PosicaoBoletimNaLista { get; set; }
        }
        #endregion
    }
}

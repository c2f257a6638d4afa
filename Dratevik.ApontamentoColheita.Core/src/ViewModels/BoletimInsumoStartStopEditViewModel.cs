/*
 * Edits one input record in memory and hands it back by message instead of saving it. Init parses
 * the string navigation parameters, loads the materials for the stoppage code, and then picks a
 * mode. When record JSON is given, it deserializes the record, reselects its material and keeps
 * its list position; otherwise it starts an empty record. Saving validates the record, fills a
 * missing unit and publishes an InsumoEditMessage. ListaInsumosStartStopViewModel receives that
 * message and adds or replaces the record, and then the screen closes.
 */
using System;
using System.Collections.Generic;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Service;
using System.Text;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Dratevik.ApontamentoColheita.Core.Resources;
using MvvmCross.Plugins.Messenger;
using Dratevik.ApontamentoColheita.Core.ViewModels.ParametrosNavegacao;
using System.Linq;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class BoletimInsumoStartStopEditViewModel : MvxViewModel
    {
        private MaterialService _materialService;
		private IMvxMessenger _messenger;
		/// <summary>
		/// Null means a new record; it is set only on the edit path of Init, and the list uses it
		/// as the index to replace.
		/// </summary>
		private int? _posicaoBoletimNaLista;
		/// <summary>
		/// Stays null when the unit parameter is blank; at save it is used only to fill a record
		/// that has no unit of its own.
		/// </summary>
		private int? _codigoUnidade;

		public IDialogErro DialogErro { get; set; }
		/// <summary>
		/// Set by the view; invoked after a material is picked, and the null-conditional call makes
		/// an unset action harmless.
		/// </summary>
		public Action FecharDialogSelecaoMaterial { get; set; }

        private string _filtroPesquisaMaterial;
        public string FiltroPesquisaMaterial
        {
            get { return _filtroPesquisaMaterial; }
            set
            {
                _filtroPesquisaMaterial = value;
                RaisePropertyChanged(() => FiltroPesquisaMaterial);
                // Materiais is raised too because its getter reads the filter, so the bound list
                // refilters on each keystroke.
                RaisePropertyChanged(() => Materiais);
            }
        }

        private BoletimInsumo _boletimInsumo;		
		public BoletimInsumo BoletimInsumo
        {
            get { return _boletimInsumo; }
            set
            {
                _boletimInsumo = value;
                RaisePropertyChanged(() => BoletimInsumo);
            }
        }

        private IList<Material> _materiais;		
		public IList<Material> Materiais
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FiltroPesquisaMaterial))
                {
                    return _materiais;
                }

                // The match is case-insensitive on Descricao: a filter of "DIE" matches "Oleo
                // Diesel" because both sides are lowered. A filtered read returns a new list, so
                // changes to it do not reach _materiais.
                return _materiais.Where(material => material.Descricao.ToLower().Contains(FiltroPesquisaMaterial.ToLower())).ToList();
            }

            set
            {
                _materiais = value;
                RaisePropertyChanged(() => Materiais);
            }
        }

        private Material _selectedMaterial;		
		public Material SelectedMaterial
        {
            get { return _selectedMaterial; }
            set
            {
                _selectedMaterial = value;
				// Writes both the code and the object into the record, so the published record
				// carries the material; BoletimInsumo must already be set before this setter runs.
				BoletimInsumo.CodigoMaterial = value.CodigoMaterial;
				BoletimInsumo.ObjMaterial = value;
                RaisePropertyChanged(() => SelectedMaterial);
            }
        }

        private IMvxCommand _salvarCommand;
        public IMvxCommand SalvarCommand
        {
            get
            {
                if (_salvarCommand == null)
                {
                    // CanExecuteSalvarCommand opens the error dialog, so it runs on a save tap
                    // inside ExecuteSalvarCommand, not as the command's CanExecute.
                    _salvarCommand = new MvxCommand(ExecuteSalvarCommand);
                }
                return _salvarCommand;
            }
        }

        private MvxCommand<Material> _materialClickCommand;
        public MvxCommand<Material> MaterialClickCommand
        {
            get
            {
                if (_materialClickCommand == null)
                {
                    _materialClickCommand = new MvxCommand<Material>(ExecuteMaterialClickCommand);
                }
                return _materialClickCommand;
            }
        }

		public BoletimInsumoStartStopEditViewModel(IMvxMessenger messenger)
		{
			_materialService = new MaterialService();
			_messenger = messenger;

			DialogErro = Mvx.Resolve<IDialogErro>();
		}


		public void Init(ParametrosInicializacao parametrosInicializacao)
		{
			// CodigoParada is required, because int.Parse throws if it is null or not numeric.
			int codigoParada = int.Parse(parametrosInicializacao.CodigoParada);
			if (!string.IsNullOrWhiteSpace(parametrosInicializacao.CodigoUnidade))
				_codigoUnidade = int.Parse(parametrosInicializacao.CodigoUnidade);
			Materiais = _materialService.Listar(codigoParada);

            if (!string.IsNullOrWhiteSpace(parametrosInicializacao.BoletimInsumoJson))
			{
				BoletimInsumo = Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<BoletimInsumo>(parametrosInicializacao.BoletimInsumoJson);
				// The match uses the code of the deserialized ObjMaterial, so the list's own
				// instance becomes selected. First throws if no listed material has that code.
				SelectedMaterial = Materiais.Where (p => p.CodigoMaterial.Equals (BoletimInsumo.ObjMaterial.CodigoMaterial)).First();
				// The position is parsed only here, so a new record keeps a null position and is
				// appended by the list.
				_posicaoBoletimNaLista = int.Parse(parametrosInicializacao.PosicaoBoletimNaLista);
			}
            else
                BoletimInsumo = new BoletimInsumo();
			
		}

		/// <summary>
		/// Collects one "- " line per failed rule, so no material plus a quantity of 0 yields two
		/// lines in a single dialog.
		/// </summary>
		private bool CanExecuteSalvarCommand()
		{
			var erros = new StringBuilder();

			if (SelectedMaterial == null)
			{
				erros.Append("- ");
				erros.Append(AppResource.mensagemSelecioneUmMaterial);
				erros.Append("\n");
			}

			// Both zero and negative quantities are rejected.
			if (BoletimInsumo.QtdUtilizada <= 0)
			{
				erros.Append("- ");
				erros.Append(AppResource.mensagemQuantidadeMenorQueZero);
				erros.Append("\n");
			}

			string textoErros = erros.ToString();
			if (!string.IsNullOrWhiteSpace(textoErros))
			{
				DialogErro.Abre(AppResource.tituloErro.ToUpper(), textoErros);
				return false;
			}
			else
			{
				return true;
			}
		}

        private void ExecuteSalvarCommand()
        {
			if (!CanExecuteSalvarCommand())
				return;
			// A unit the record already has is kept; only a missing one takes the navigation unit,
			// which may itself be null.
			if (!BoletimInsumo.CodigoUnidadeInsumo.HasValue)
				BoletimInsumo.CodigoUnidadeInsumo = _codigoUnidade;
			// The message is published before Close, so the list is updated while this view model
			// still holds the record.
			var objetoEdicao = new InsumoEditMessage(this, _posicaoBoletimNaLista, BoletimInsumo);
			_messenger.Publish(objetoEdicao);

            Close(this);
        }

		/// <summary>
		/// Executes o command associado ao click na celula do material
		/// </summary>
		/// <param name="material">O objeto Material que foi passado como parâmetro</param>
		private void ExecuteMaterialClickCommand(Material material)
        {
            SelectedMaterial = material;
			// The material is set before the dialog closes, so the record is updated by the time
			// the view returns.
			FecharDialogSelecaoMaterial?.Invoke();
        }

		public class ParametrosInicializacao
		{
			public string CodigoParada { get; set; }
			public string BoletimInsumoJson { get; set; }
			public string PosicaoBoletimNaLista { get; set; }
			public string CodigoUnidade { get; set; }
		}
	}
}

/*
 * Adds or edits an input record of a stoppage record and persists it directly through
 * BoletimInsumoService. The constructor starts in add mode with an empty record, all materials and
 * the add title. Init deserializes the parent stoppage record and, when given, the input record,
 * which switches the title to edit. PreencherPagina must run after Init because it reads
 * BoletimParada. It reloads materials for that stoppage and selects a default. Save validates,
 * stamps the parent code and unit, saves and closes, while Excluir removes the record and closes.
 */
using System;
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using System.Text;
using System.Linq;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class InsumoStartStopEditViewModel : MvxViewModel
    {

        private MaterialService _materialService;
        private BoletimInsumoService _boletimInsumoService;
        public static int? posicao;

		public IDialogErro DialogErro { get; set; }
		
        public BoletimParada BoletimParada { get; set; }

		/// <summary>
		/// Set in the constructor and switched in Init, and it raises no change notification.
		/// </summary>
		public string TituloPagina { get; set; }

		/// <summary>
		/// Permite que o diálogo com a lista de seleção de Materiais seja fechado da view model
		/// </summary>
		public Action FechaDialogSelecao {get; set;}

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
                if (string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    return _materiais;
                }

                // Filters on DescricaoMaterial, ignoring case: "óleo" typed as "ÓLEO" is lowered
                // on both sides and matches. A filtered read returns a new list each time.
                return _materiais.Where(material => material.DescricaoMaterial.ToLower().Contains(FiltroPesquisa.ToLower())).ToList();
            }
			set
			{
                _materiais = value;
				RaisePropertyChanged(() => Materiais);
			}
        }

		private string _filtro;
        public string FiltroPesquisa
        {
            get { return _filtro; }
            set
            {
                _filtro = value;
                RaisePropertyChanged(() => FiltroPesquisa);
                // Materiais is raised because its getter depends on the filter.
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
                // Only ObjMaterial is written here; CodigoMaterial on the record is left as it
                // was.
                BoletimInsumo.ObjMaterial = value;
                RaisePropertyChanged(() => SelectedMaterial);
            }
        }

        #region COMMANDS

        private IMvxCommand _salvarCommand;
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

        private IMvxCommand _excluirCommand;
        public IMvxCommand ExcluirCommand
        {
            get
            {
                if (_excluirCommand == null)
                {
                    _excluirCommand = new MvxCommand(ExecuteExcluirCommand);
                }
                return _excluirCommand;
            }
        }

        #endregion

        public InsumoStartStopEditViewModel()
        {
            _materialService = new MaterialService();
            BoletimInsumo = new BoletimInsumo();
            // This list holds all materials; PreencherPagina later replaces it with the materials
            // of the stoppage.
            Materiais = _materialService.Listar();
            _boletimInsumoService = new BoletimInsumoService();
            TituloPagina = AppResource.tituloAdicionarInsumo;

			DialogErro = Mvx.Resolve<IDialogErro>();
        }

		public void Init(Parametros parametros)
		{
            // Determina se é uma edição ou inclusão
            if (parametros != null && !string.IsNullOrWhiteSpace(parametros.BoletimParadaJson))
            {
                var conversorJson = Mvx.Resolve<IMvxJsonConverter>();
                // BoletimParada is set only on this path; PreencherPagina and save dereference it,
                // so both need it.
                BoletimParada = conversorJson.DeserializeObject<BoletimParada>(parametros.BoletimParadaJson);
                if (!string.IsNullOrWhiteSpace(parametros.BoletimInsumoJson))
                {
                    // Without input JSON, the empty record from the constructor stays and the
                    // title remains the add title.
                    BoletimInsumo = conversorJson.DeserializeObject<BoletimInsumo>(parametros.BoletimInsumoJson);
                    TituloPagina = AppResource.tituloEditarInsumo;
                }
            }
		}

		public void PreencherPagina()
        {
            // Needs BoletimParada.ObjParada from Init; the loaded list replaces the constructor's
            // full list.
            Materiais = _materialService.Listar(BoletimParada.ObjParada.CodigoParada);

            // A null or empty list leaves SelectedMaterial null, which save validation then
            // reports as a missing material.
            if (Materiais != null && Materiais.Count > 0)
            {
                if (BoletimInsumo != null)
                {
					if (BoletimInsumo.CodigoMaterial != null)
					{
						// In edit mode the record's material is reselected by code, and First
						// throws if no material for this stoppage has it. New records default to
						// the first material in the list.
						SelectedMaterial = Materiais.Where(m => m.CodigoMaterial == BoletimInsumo.CodigoMaterial).First();
					}
					else
					{
						SelectedMaterial = Materiais[0];
					}
                }
                else
                    SelectedMaterial = Materiais[0];
            }

		}

        bool CanExecuteSalvarCommand()
		{
			var erros = new StringBuilder();

			if (SelectedMaterial == null)
			{
				erros.Append("- ");
				erros.Append(AppResource.mensagemSelecioneUmMaterial);
				erros.Append("\n");
			}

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

        void ExecuteSalvarCommand()
        {
			if (!CanExecuteSalvarCommand())
				return;

			// Overwrites the parent code and unit with the stoppage record's values, whatever the
			// record held before.
			BoletimInsumo.CodigoBoletimColheita = BoletimParada.Codigo;
			BoletimInsumo.CodigoUnidadeInsumo = BoletimParada.CodigoUnidade;
            _boletimInsumoService.Salvar(BoletimInsumo);
            Close(this);
        }

		/// <summary>
		/// Executes o command associado ao click na celula do material
		/// </summary>
		/// <param name="material">O objeto Material que foi passado como parâmetro</param>
		void ExecuteMaterialClickCommand(Material material)
        {
			// The dialog is closed first and the selection applied after.
			FechaDialogSelecao?.Invoke();
            SelectedMaterial = material;
        }

		void ExecuteExcluirCommand()
		{
			// Removal runs without confirmation or validation and then closes the screen.
			_boletimInsumoService.Remover(BoletimInsumo);
			Close(this);
		}

		public class Parametros
		{
			public string BoletimParadaJson { get; set; }
			public string BoletimInsumoJson { get; set; }
		}
    }
}

/*
 * Lets the user pick a Turno. PreenchePagina loads the logged-in user's turnos on a background
 * task while Carregamento shows a loading message. FiltroPesquisa narrows the shown list, and
 * tapping an item stores it in TurnoSelecionado and closes the view model. Carregamento must be
 * assigned before PreenchePagina runs.
 */
namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
    using Dratevik.ApontamentoColheita.Core.Resources;
    using Dratevik.ApontamentoColheita.Core.Service;
    using Dratevik.MobileFramework.Core.Util;
    using MvvmCross.Core.ViewModels;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class FiltroTurnoViewModel : MvxViewModel
    {
        #region Variaveis

        TurnoService _service;
        string _filtroPesquisa;
        IList<Turno> _turnosFiltrados;
        #endregion

        #region [ Propriedades ]

        public ICarregamento Carregamento { get; set; }

        public Turno TurnoSelecionado { get; set; }

        /// <summary>
        /// The setter also raises TurnosFiltrados, because that getter depends on this text.
        /// </summary>
        public string FiltroPesquisa
        {
            get { return _filtroPesquisa; }
            set
            {
                _filtroPesquisa = value;
                RaisePropertyChanged(() => FiltroPesquisa);
                RaisePropertyChanged(() => TurnosFiltrados);
            }
        }

        /// <summary>
        /// The setter stores the full list, and the getter returns either that list or a filtered
        /// copy.
        /// </summary>
        public IList<Turno> TurnosFiltrados
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FiltroPesquisa))
                {
                    return _turnosFiltrados;
                }
                // Unlike the material filter, this match is case-sensitive, so "Noite" does not
                // match a Descricao containing "noite".
                return _turnosFiltrados.Where(turno => turno.Descricao.Contains(FiltroPesquisa)).ToList();
            }
            set
            {
                _turnosFiltrados = value;
                RaisePropertyChanged(() => TurnosFiltrados);
            }
        }
        #endregion

        #region Commands
        MvxCommand<Turno> _turnoClickCommand;
        public MvxCommand<Turno> TurnoClickCommand
        {
            get
            {
                _turnoClickCommand = _turnoClickCommand ?? new MvxCommand<Turno>(ExecuteTurnoClickCommand);
                return _turnoClickCommand;
            }
        }

        #endregion

        #region Construtores
        public FiltroTurnoViewModel()
        {
            _service = new TurnoService();
        }
        #endregion

        #region Métodos
        /// <summary>
        /// The method is async void, so callers cannot await it. Carregamento.Finaliza runs only
        /// after the service call on the background task completes.
        /// </summary>
        public async void PreenchePagina()
        {
            Carregamento.Inicia(AppResource.mensagemCarregando);
            await Task.Run(() => //enviar para thread secundária, sem travar a UI
            {
                TurnosFiltrados = _service.ListarTurnosDoUsuarioLogado();
            });
            Carregamento.Finaliza();
        }
        #endregion

        #region Execute Commands
        private void ExecuteTurnoClickCommand(Turno turnoSelecionado)
        {
            TurnoSelecionado = turnoSelecionado;
            // TurnoSelecionado is set before Close, so the choice is in place when the view model
            // closes.
            Close(this);
        }
        #endregion
    }
}

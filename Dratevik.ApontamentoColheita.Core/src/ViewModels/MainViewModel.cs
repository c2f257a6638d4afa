/*
 * Handles logout and opens the menu. Logout signs the user out through UsuarioService, closes this
 * view model, and then shows the login screen.
 */
using Dratevik.ApontamentoColheita.Core.Service;
using MvvmCross.Core.ViewModels;
using System;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.MobileFramework.Core.Util;
    using MvvmCross.Platform;

    public class MainViewModel : MvxViewModel
    {
        private IMvxCommand _logoutCommand;

        public Action AtualizaQuantidadeBoletinsUploadAction { get; set; }
        public ICarregamento Carregamento { get; set; }

        public IMvxCommand LogoutCommand
        {
            get
            {
                if (_logoutCommand == null)
                {
                    _logoutCommand = new MvxCommand(this.ExecuteLogoutCommand);
                }
                return _logoutCommand;
            }
        }

        private void ExecuteLogoutCommand()
        {
            UsuarioService usuarioService = new UsuarioService();
            // Runs before LoginViewModel is shown, whose constructor reads the cached login and
            // password from UsuarioService.
            usuarioService.Logout();
            Close(this);
            base.ShowViewModel<LoginViewModel>();
        }

        public void ShowMenu()
        {
            base.ShowViewModel<MenuViewModel>();
        }

    }
}

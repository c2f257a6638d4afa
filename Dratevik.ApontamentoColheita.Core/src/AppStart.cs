/*
 * Picks the first screen at launch: the configuration view model when no stored configuration
 * exists, otherwise the login view model.
 */
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace Dratevik.ApontamentoColheita.Core {
    public class AppStart : MvxNavigatingObject, IMvxAppStart {
        public void Start(object hint = null) {

            var armazenamentoConfiguracao = Mvx.Resolve<IArmazenamentoConfiguracao>();
            // Returning right after showing configuration keeps login from also opening while the
            // configuration is missing.
            if (armazenamentoConfiguracao.GetConfiguracao() == null) {
                ShowViewModel<ConfiguracoesViewModel>();
                return;
            }
            ShowViewModel<BaseLoginViewModel>();
        }
    }
}

/*
 * Exposes one display string made of the localized version title followed by the app version
 * reported by the Version plugin.
 */
namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Resources;
    using MvvmCross.Core.ViewModels;
    using Version.Plugin;

    public class InformacoesAppViewModel : MvxViewModel
    {
        #region [ Propriedades ]

        public string Versao => $"{AppResource.tituloVersao} {CrossVersion.Current.Version}";
        #endregion
    }
}

using Dratevik.MobileFramework.Core.Modelo.Types;

namespace Dratevik.MobileFramework.Core.Util
{
    public class ControleIdioma
    {
        /// <summary>
        /// Process-wide language; the app's start and MudancaIdiomaChangeReceiver set it from the
        /// device's locale.
        /// </summary>
        public static IdiomaType IdiomaAtual{ get; set; }
    }
}

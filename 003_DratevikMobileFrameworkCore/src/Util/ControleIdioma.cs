using Dratevik.MobileFramework.Core.Modelo.Types;

namespace Dratevik.MobileFramework.Core.Util
{
    public class ControleIdioma
    {
        /// <summary>
        /// Process-wide language; nothing here sets it, so it starts as Ingles, the first enum
        /// member.
        /// </summary>
        public static IdiomaType IdiomaAtual{ get; set; }
    }
}

/*
 * Converts a yes/no flag to and from its one-letter text form S or N.
 */
namespace Dratevik.MobileFramework.Core.Modelo.Types
{
    public enum SimNaoType
    {
        /// <summary>
        /// The values are the character codes, so casting to int gives 83 for Sim and 78 for Nao.
        /// </summary>
        Sim = 'S',
        Nao = 'N'
    }

    public static class SimNaoTypeExtensions
    {
        public static string GetStringValue(this SimNaoType valor)
        {
            if (valor == SimNaoType.Sim)
                return "S";
            return "N";
        }

        /// <summary>
        /// Only exactly S yields Sim; any other non-null text, even lower-case s, gives Nao, and
        /// null gives null.
        /// </summary>
        public static SimNaoType? GetEnumValue(string valor)
        {
            if (valor != null)
            {
                if (valor.Equals("S"))
                    return SimNaoType.Sim;
                else
                    return SimNaoType.Nao;
            }
            return null;
        }
    }
}

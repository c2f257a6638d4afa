/*
 * Converts SimNaoType to and from the letters S and N.
 */
namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
	public static class SimNaoTypeExtensions
	{
		public static string GetStringValue(this SimNaoType valor)
		{
			if (valor == SimNaoType.Sim)
				return "S";

			return "N";
		}

		public static SimNaoType? GetEnumValue(this string valor)
		{
			// Only an exact uppercase S gives Sim; "s", "" or any other text gives Nao.
			if (valor != null)
				if (valor.Equals("S"))
					return SimNaoType.Sim;
				else
					return SimNaoType.Nao;

			return null;
		}
	}
}

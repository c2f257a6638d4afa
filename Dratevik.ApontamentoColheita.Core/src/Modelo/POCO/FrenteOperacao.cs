/*
 * Describes an operation front with its supplier, string flags for ignoring consistency checks and
 * requiring an operator, and a duration-rule type, with the Codigo attribute on Codigo; ToString
 * returns Descricao for display.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	public class FrenteOperacao : BasePOCO
    {
		[Codigo]
		public int Codigo { get; set; }
		
		public string Descricao { get; set; }
		
		public int CodigoFornecedor { get; set; }

		public string FlagIgnorarConsistencias { get; set; }

		public string TipRegraCalculoDuracao { get; set; }
		
		public string FlagOperadorObrigatorio { get; set; }

		public override string ToString()
		{
			return Descricao;
		}
	}
}

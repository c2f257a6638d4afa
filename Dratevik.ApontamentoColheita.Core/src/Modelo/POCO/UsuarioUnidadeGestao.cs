/*
 * Links a user code to a management unit code, each nullable, with the Codigo attribute on Codigo.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	public class UsuarioUnidadeGestao : BasePOCO
	{
		[Codigo]
		public int? Codigo { get; set; }

		public int? CodigoUsuario { get; set; }
		
		public int? CodigoUnidadeGestao { get; set; }
	}
}

/*
 * Asks the service for the service orders of the logged-in session user, under a DsGetOS root.
 */
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Request
{
	[XmlRoot("DsGetOS")]
	public class OrdemServicoRequest : BaseRequest
	{
		public OrdemServicoRequest()
		{
			UserCode = SessaoUsuario<Usuario>.Usuario.Codigo;
			Action="ordemServicoCol";
		}
	}
}

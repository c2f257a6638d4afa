/*
 * Requests user data with UserCode -1 and the stored registration key, so no session user is
 * needed.
 */
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Request
{
	[XmlRoot("DsFields")]
	public class UserDataRequest : BaseRequest
	{
		[XmlElement]
		public string RegisterKey {get; set;}

		public UserDataRequest()
		{
			UserCode = -1;
			Action="getUserDataCol";
			// _configuracao is already set here because the base constructor runs first.
			RegisterKey = _configuracao.ChaveRegistro;
		}
	}
}

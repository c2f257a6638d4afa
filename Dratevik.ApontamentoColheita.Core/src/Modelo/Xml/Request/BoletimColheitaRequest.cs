/*
 * A request that posts harvest bulletins. Each bulletin becomes one CTL_IMPORT_COLHEITA element
 * under DsEnviarBoletimCol.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Request
{
	[XmlType("DsEnviarBoletimCol")]
	public class BoletimColheitaRequest : BaseRequest
	{
		public int ManagementUnit { get; set; }

		[XmlElement("CTL_IMPORT_COLHEITA")]
		public List<BoletimColheita> Boletins { get; set; }

		public BoletimColheitaRequest()
		{
			Boletins = new List<BoletimColheita>();
			// A user must be logged in to SessaoUsuario; this runs after the base constructor has
			// set the device and the company.
			UserCode = SessaoUsuario<Usuario>.Usuario.Codigo;
			Action="postBoletimCol";
		}
	}
}

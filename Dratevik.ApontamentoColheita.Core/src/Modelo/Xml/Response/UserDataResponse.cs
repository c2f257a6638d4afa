/*
 * Reads a DadosUsuarioResp reply; each SEG_USUARIO element becomes one Usuario in Usuarios.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Response
{
	[XmlRoot("DadosUsuarioResp")]
	public class UserDataResponse
	{
		[XmlElement("SEG_USUARIO")]
		public List<Usuario> Usuarios { get; set; }
	}
}

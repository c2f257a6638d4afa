/*
 * Reads a docElement reply; each ordServCol element becomes one OrdemServico in OrdensDeServico.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Response
{
	[XmlRoot("docElement")]
	public class OrdemServicoResponse
	{
		[XmlElement("ordServCol")]
		public List<OrdemServico> OrdensDeServico;
	}
}

/*
 * A service order as read from XML elements named cdOrdemServ, dcrOrdemServ and so on. The
 * IsSelecionada and IsSelecaoHabilitada flags hold selection state outside the XML.
 */
using System;
using System.Xml.Serialization;

namespace Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects
{
	[XmlType("ordemServicoCol")]
	public class OrdemServico
	{
		[XmlElement("cdOrdemServ")]
		public int Codigo { get; set; }

		[XmlElement("dcrOrdemServ")]
		public string Descricao { get; set; }

		[XmlElement("respOrdemServ")]
		public string UsuarioResponsavel { get; set; }

		[XmlElement("dtRefOrdemServ")]
		public DateTime? DataReferencia { get; set; }

		[XmlElement("dcrFornecedor")]
		public string Fornecedor { get; set; }

		[XmlElement("dcrContrato")]
		public string Contrato { get; set; }

		[XmlIgnore]
		public bool IsSelecionada { get; set; }

		[XmlIgnore]
		public bool IsSelecaoHabilitada { get; set; }

		[XmlIgnore]
		public string DescricaoCompleta
		{
			get
			{
				// Codigo 12 with Descricao "Corte" gives "12 --> Corte"; a null Descricao gives
				// "12 --> ".
				return Codigo.ToString() + " --> " + Descricao;
			}
		}

		public OrdemServico()
		{
			// Every new order, including one that XmlSerializer creates while reading a reply,
			// starts with selection enabled.
			IsSelecaoHabilitada = true;
		}
	}
}

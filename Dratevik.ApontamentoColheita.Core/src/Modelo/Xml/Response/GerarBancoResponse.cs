using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Response
{
	/// <summary>
	/// The root element is in the hub's service namespace.
	/// </summary>
	[XmlRoot("gerarBancoOsColResponse", Namespace = "http://webservice.example/")]
	public class GerarBancoResponse
	{
		/// <summary>
		/// The local SQLite database arrives here encoded as one string; decoding it into a file
		/// happens outside this class.
		/// </summary>
		[XmlElement("gerarBancoOsColResult")]
		public string BancoSqliteEmString { get; set; }
	}
}

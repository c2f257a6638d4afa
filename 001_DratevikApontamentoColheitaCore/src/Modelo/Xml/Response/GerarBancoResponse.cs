using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Response
{
	/// <summary>
	/// The root name carries the namespace declaration inside the element name string, so the
	/// serializer matches it only as that literal name; changing the text breaks reading the
	/// response.
	/// </summary>
	[XmlRoot("gerarBancoOsColResponse xmlns='http://webservice.example/'")]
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

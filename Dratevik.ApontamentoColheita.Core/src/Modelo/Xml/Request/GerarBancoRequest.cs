/*
 * Asks the service to build a database for the selected service orders. Only OSCode and the base
 * fields go into the XML, because the order list itself is ignored.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Request
{
	[XmlRoot("DsFields")]
	public class GerarBancoRequest : BaseRequest
	{
		[XmlIgnore]
		private IList<OrdemServico> _ordensServico;

		[XmlIgnore]
		public IList<OrdemServico> OrdensServico
		{
			get { return _ordensServico; }
			set
			{
				_ordensServico = value;

				// Codes are joined with commas, so orders 10, 25 and 31 give "10,25,31". A null or
				// empty list leaves OSCode unchanged.
				if (_ordensServico != null && _ordensServico.Count > 0)
				{
					int[] codigos = new int[OrdensServico.Count];
			
					for (int i = 0; i < OrdensServico.Count; i++)
					{
						codigos[i] = OrdensServico[i].Codigo;
					}

					OSCode = string.Join(",", codigos);
				}
			}
		}

		public string OSCode { get; set; }

		public GerarBancoRequest()
		{
			UserCode = SessaoUsuario<Usuario>.Usuario.Codigo;
			Action = "gerarBancoOsCol";
		}
	}
}

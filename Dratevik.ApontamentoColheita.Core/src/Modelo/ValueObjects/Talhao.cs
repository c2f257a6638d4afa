/*
 * Identifies a field plot by region, project and code, and builds a display location from them.
 */
using System.Text;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects
{
	public class Talhao
	{
		public string Codigo { get; set; }
		public string Regiao { get; set; }
		public string Projeto { get; set; }

		public string Local
		{
			get
			{
				var sb = new StringBuilder();

				sb.Append(Regiao);

				// Blank parts are skipped along with their separator. Regiao "R1", Projeto "P2"
				// and a blank Codigo give "R1 - P2".
				if (!string.IsNullOrWhiteSpace(Projeto))
				{
					sb.Append(" - ");
					sb.Append(Projeto);
				}
				if (!string.IsNullOrWhiteSpace(Codigo))
				{
					sb.Append(" - ");
					sb.Append(Codigo);
				}

				return sb.ToString();
			}
		}
	}
}

/*
 * A list of Talhao that carries one Agrupador label.
 */
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects
{
	public class AgrupamentoTalhao : List<Talhao>
	{
		#region Propriedades
		public string Agrupador { get; set; }
		#endregion
	}
}

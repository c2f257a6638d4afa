/*
 * A list of OperacaoProgramada that carries one string Agrupador label for the whole group.
 */
using System.Collections.Generic;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects
{
	public class AgrupamentoOperacoesProgramadas : List<OperacaoProgramada>
	{
		#region Propriedades
		public string Agrupador { get; set; }
		#endregion
	}
}

/*
 * A generic List<T> that carries one Agrupador label for all its items.
 */
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects
{
	public class ListaAgrupada<T> : List<T>
	{
		public string Agrupador { get; set; }
	}
}

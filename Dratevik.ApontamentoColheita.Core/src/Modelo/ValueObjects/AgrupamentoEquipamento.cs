/*
 * An equipment list that inherits its Agrupador label from ListaAgrupada.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects
{
	public class AgrupamentoEquipamento : ListaAgrupada<Equipamento>
	{
	}
}

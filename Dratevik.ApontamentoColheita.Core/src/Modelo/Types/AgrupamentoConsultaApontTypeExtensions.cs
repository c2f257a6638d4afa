/*
 * Maps each AgrupamentoBoletimColheitaType value to its localized title in AppResource, for
 * showing how harvest bulletins are grouped.
 */
using Dratevik.ApontamentoColheita.Core.Resources;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public static class AgrupamentoConsultaApontTypeExtensions
    {
        public static string GetStringValue(this AgrupamentoBoletimColheitaType value)
        {
            switch (value)
            {
				case AgrupamentoBoletimColheitaType.OrdemServico:
					return AppResource.tituloOrdemServico;

				case AgrupamentoBoletimColheitaType.Talhao:
					return AppResource.tituloTalhao;

				case AgrupamentoBoletimColheitaType.Operacao:
					return AppResource.tituloOperacao;

				case AgrupamentoBoletimColheitaType.DataOperacao:
					return AppResource.tituloDataOperacao;

				case AgrupamentoBoletimColheitaType.FrenteOperacao:
					return AppResource.tituloFrenteOperacao;

				case AgrupamentoBoletimColheitaType.Turno:
					return AppResource.tituloTurno;

				// A value without its own case falls back to the service-order title, so the
				// method still returns a title for it.
				default:
					return AppResource.tituloOrdemServico;
            }
        }
    }
}

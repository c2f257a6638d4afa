/*
 * Maps each AgrupamentoOperacaoType value to its localized title in AppResource.
 */
using Dratevik.ApontamentoColheita.Core.Resources;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public static class AgrupamentoOperacaoTypeExtensions
    {
        public static string GetStringValue(this AgrupamentoOperacaoType value)
        {
            switch (value)
            {
				case AgrupamentoOperacaoType.OrdemServico:
					return AppResource.tituloOrdemServico;

				case AgrupamentoOperacaoType.Talhao:
					return AppResource.tituloTalhao;

				case AgrupamentoOperacaoType.Operacao:
					return AppResource.tituloOperacao;

				case AgrupamentoOperacaoType.Atividade:
					return AppResource.tituloAtividade;

				case AgrupamentoOperacaoType.Responsavel:
					return AppResource.tituloResponsavel;

				// A value without its own case falls back to the service-order title, the same as
				// OrdemServico.
				default:
					return AppResource.tituloOrdemServico;
            }
        }
    }
}

/*
 * Maps each AgrupamentoTalhaoType value to its localized title in AppResource.
 */
using Dratevik.ApontamentoColheita.Core.Resources;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public static class AgrupamentoTalhaoTypeExtensions
    {
        public static string GetStringValue(this AgrupamentoTalhaoType value)
        {
            switch (value)
            {
                case AgrupamentoTalhaoType.Regiao:
                    return AppResource.tituloRegiao;

                case AgrupamentoTalhaoType.Projeto:
                    return AppResource.tituloProjeto;

                // A value without its own case gets the region title.
                default:
                    return AppResource.tituloRegiao;
            }
        }
    }
}

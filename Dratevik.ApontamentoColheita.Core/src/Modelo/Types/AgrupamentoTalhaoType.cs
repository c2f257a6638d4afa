/*
 * Two grouping choices, Regiao as 0 and Projeto as 1.
 */
namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public enum AgrupamentoTalhaoType
    {
        Regiao = 0,
        Projeto = 1
    }
}

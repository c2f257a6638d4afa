/*
 * Underlying values are the character codes of 'S' and 'N'.
 */
namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public enum SimNaoType
    {
        Sim = 'S',
        Nao = 'N'
    }
}

/*
 * Five grouping keys with explicit values 0 to 4.
 */
namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public enum AgrupamentoOperacaoType
    {
        OrdemServico = 0,
        Talhao = 1,
        Operacao = 2,
        Atividade = 3,
        Responsavel = 4
    }


}

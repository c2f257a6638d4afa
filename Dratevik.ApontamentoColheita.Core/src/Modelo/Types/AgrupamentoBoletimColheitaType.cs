/*
 * Six grouping keys for BoletimColheita, valued 0 to 5 in declared order.
 */
namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public enum AgrupamentoBoletimColheitaType
    {
        OrdemServico = 0,
        Talhao = 1,
        Operacao = 2,
        DataOperacao = 3,
        FrenteOperacao = 4,
        Turno = 5
    }
    }

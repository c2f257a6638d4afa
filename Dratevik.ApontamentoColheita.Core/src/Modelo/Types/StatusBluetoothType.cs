/*
 * Five connection states with values 0 to 4 in declared order.
 */
namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    public enum StatusBluetoothType
    {
        Desconectado = 0,
        Aguardando = 1,
        Conectando = 2,
        Conectado = 3,
        EnviandoDados = 4
    }
}

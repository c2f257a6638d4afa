using Dratevik.ApontamentoColheita.Core.Util;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Types
{
    /// <summary>
    /// Request codes of the Bluetooth exchange between BluetoothCliente and BluetoothServidor.
    /// </summary>
    public enum TipoMensagemType
    {
        SolicitaListaOS = ConstantesColheita.RequisicaoGetOS,
        SolicitaBancoSqlite = ConstantesColheita.RequisicaoGetBanco,
        SolicitaAtualizacaoAPK = ConstantesColheita.RequisicaoBaixaAtualizacao,
        EnviaApontamentos = ConstantesColheita.RequisicaoEnviaBoletins
    }
}

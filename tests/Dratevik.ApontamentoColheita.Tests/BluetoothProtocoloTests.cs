using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Droid.Bluetooth;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// BluetoothServidor against BluetoothCliente over the stand-in's sockets, both in this process.
    /// </summary>
    public class BluetoothProtocoloTests : IDisposable
    {
        readonly BluetoothCliente _cliente = BluetoothCliente.Instance;
        readonly BluetoothServidor _servidor = new BluetoothServidor();

        public BluetoothProtocoloTests()
        {
            var pasta = Path.Combine(Path.GetTempPath(), "droid-bt-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ANDROID_BLUETOOTH_DIR", pasta);
        }

        public void Dispose()
        {
            _cliente.CancelaConexao();
            _servidor.CancelaConexao();
        }

        static BluetoothDevice EsteDispositivo => BluetoothAdapter.DefaultAdapter.GetRemoteDevice(BluetoothAdapter.DefaultAdapter.Address);

        async Task ConectaOsDois()
        {
            var escuta = _cliente.Conecta();
            await _servidor.Conecta(EsteDispositivo);
            await escuta;
        }

        [Fact]
        public async Task ConexaoDerrubada_EncerraOServidorComAMensagemDoApp()
        {
            await ConectaOsDois();

            _cliente.CancelaConexao();

            var erro = await Assert.ThrowsAsync<Exception>(() => _servidor.LeiaRequisicao());
            Assert.Equal(Application.Context.GetText(Droid.Resource.String.erro_comunicacao_bluetooth), erro.Message);
            Assert.Equal(StatusBluetoothType.Desconectado, _servidor.Status);
        }
    }
}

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
        public async Task TrocamRequisicaoArquivoEBancoDeApontamentos()
        {
            await ConectaOsDois();
            Assert.Equal(StatusBluetoothType.Conectado, _servidor.Status);
            Assert.Equal(StatusBluetoothType.Conectado, _cliente.Status);

            // a file longer than the client's 1024-byte reads
            var banco = new byte[5000];
            new Random(7).NextBytes(banco);
            var baixa = _cliente.BaixaBancoSqlite();
            Assert.Equal((int)TipoMensagemType.SolicitaBancoSqlite, await _servidor.LeiaRequisicao());
            _servidor.EnviaDados(banco);
            Assert.Equal(banco, await baixa);

            var apontamentos = new byte[3000];
            new Random(8).NextBytes(apontamentos);
            _cliente.EnviaApontamentos(apontamentos);
            Assert.Equal((int)TipoMensagemType.EnviaApontamentos, await _servidor.LeiaRequisicao());
            Assert.Equal(apontamentos, await _servidor.BaixaApontamentos());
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

        [Fact]
        public async Task SemDispositivoAguardando_ConectaTerminaDesconectado()
        {
            await _servidor.Conecta(EsteDispositivo);

            Assert.Equal(StatusBluetoothType.Desconectado, _servidor.Status);
        }
    }
}

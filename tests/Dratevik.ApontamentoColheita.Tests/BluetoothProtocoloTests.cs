/*
 * Drives the Bluetooth server and client against each other inside one test process and checks
 * that a dropped link ends each side with the app's own error text. Each test gets its own
 * ANDROID_BLUETOOTH_DIR folder from the constructor, and Dispose cancels both connections
 * afterwards. ConectaOsDois starts the client listening before the server dials this device's own
 * address. The second test skips the server class and uses a raw RFCOMM socket, so it can send a
 * size split across writes and then cut the data short.
 */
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
        /// <summary>
        /// The client is a shared singleton rather than a per-test object, so Dispose must cancel
        /// its connection or the next test would find it still open.
        /// </summary>
        readonly BluetoothCliente _cliente = BluetoothCliente.Instance;
        readonly BluetoothServidor _servidor = new BluetoothServidor();

        public BluetoothProtocoloTests()
        {
            // xUnit builds a new instance for every test, so each test gets a folder named with a
            // fresh GUID that no earlier test has touched.
            var pasta = Path.Combine(Path.GetTempPath(), "droid-bt-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ANDROID_BLUETOOTH_DIR", pasta);
        }

        public void Dispose()
        {
            _cliente.CancelaConexao();
            _servidor.CancelaConexao();
        }

        /// <summary>
        /// The server dials the local adapter's own address, so the server and the client meet
        /// inside the same process.
        /// </summary>
        static BluetoothDevice EsteDispositivo => BluetoothAdapter.DefaultAdapter.GetRemoteDevice(BluetoothAdapter.DefaultAdapter.Address);

        async Task ConectaOsDois()
        {
            // Conecta is started without being awaited, so the client is listening before the
            // server dials; awaiting it here would wait for a connection nobody makes yet.
            var escuta = _cliente.Conecta();
            await _servidor.Conecta(EsteDispositivo);
            await escuta;
        }

        [Fact]
        public async Task ConexaoDerrubada_EncerraOServidorComAMensagemDoApp()
        {
            await ConectaOsDois();

            // The client side is closed after the link is up, so the server's next read hits a
            // broken connection.
            _cliente.CancelaConexao();

            var erro = await Assert.ThrowsAsync<Exception>(() => _servidor.LeiaRequisicao());
            // The exception must carry the app's localized resource text, and the status must show
            // the server as disconnected afterwards.
            Assert.Equal(Application.Context.GetText(Droid.Resource.String.erro_comunicacao_bluetooth), erro.Message);
            Assert.Equal(StatusBluetoothType.Desconectado, _servidor.Status);
        }

        [Fact]
        public async Task ServidorEncerraAntesDoTamanhoAnunciado_DownloadFalhaComAMensagemDoApp()
        {
            var escuta = _cliente.Conecta();
            // The raw socket stands in the server role, so the test controls every byte sent and
            // when the link closes.
            using var servidor = EsteDispositivo.CreateRfcommSocketToServiceRecord(Java.Util.UUID.FromString("e3846744-2751-459b-97dc-31a5f54a98e6"));
            servidor.Connect();
            await escuta;
            // The download is started without being awaited so the test can answer its request
            // over the raw socket.
            var baixa = _cliente.BaixaBancoSqlite();
            var requisicao = new byte[4];
            // The client's request is a 4-byte little-endian integer, and the download request is
            // expected to be the value 2.
            servidor.InputStream.ReadExactly(requisicao);
            Assert.Equal(2, BitConverter.ToInt32(requisicao, 0));

            // The size (300) comes in two pieces, then 200 of its bytes, and the link drops.
            servidor.OutputStream.Write(BitConverter.GetBytes(300), 0, 1);
            // The pause makes the remaining size bytes arrive in a later read, so the client must
            // put a 4-byte size together from more than one read.
            await Task.Delay(300);
            servidor.OutputStream.Write(BitConverter.GetBytes(300), 1, 3);
            // Only 200 of the 300 announced bytes are sent before the close, so the client reaches
            // end of stream 100 bytes short.
            servidor.OutputStream.Write(new byte[200], 0, 200);
            servidor.Close();

            // WaitAsync bounds the wait at 30 seconds, so a client that hangs instead of failing
            // ends the test rather than blocking it.
            var erro = await Assert.ThrowsAsync<Exception>(() => baixa.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.Equal(Application.Context.GetText(Droid.Resource.String.falha_ao_ler_banco_db), erro.Message);
        }
    }
}

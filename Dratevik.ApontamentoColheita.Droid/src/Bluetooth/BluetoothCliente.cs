/*
 * Runs the Android side of a Bluetooth RFCOMM link as the listening end: Conecta advertises a
 * service record, waits for one peer and keeps that socket's streams in shared fields. All later
 * calls run over those streams in a fixed order: EnviaRequiscao writes a 4-byte request code,
 * GetTamanhoDoArquivo reads a 4-byte length, and the download loops read that many bytes in
 * 1024-byte chunks. BaixaListaOS and BaixaBancoSqlite go through BaixaArquivo, BaixaAtualizacaoApk
 * expects the caller to supply the size, and EnviaApontamentos pushes a length-prefixed database.
 * Every communication failure calls CancelaConexao, which closes the sockets and resets Status, so
 * Conecta must run again before further transfers.
 */
using Android.Bluetooth;
using Android.Util;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.ApontamentoColheita.Droid.Util;
using Java.Util;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dratevik.ApontamentoColheita.Droid.Bluetooth
{
    /// <summary>
    /// One shared instance holds the adapter, sockets, streams and Status, so every screen that
    /// uses it works on the same connection.
    /// </summary>
    public class BluetoothCliente
    {
        private BluetoothAdapter _bluetoothAdapter;
        private static BluetoothCliente instance;
        /// <summary>
        /// Conecta uses this to decide whether an earlier connection must be torn down first, and
        /// CancelaConexao sets it back to Desconectado.
        /// </summary>
        public StatusBluetoothType Status { get; set; }
        /// <summary>
        /// Service name and UUID published in the SDP record; the peer must look up this same UUID
        /// to find the listener.
        /// </summary>
        private readonly string NomeSDP = "ApontamentoColheitaApp";
        private readonly UUID ColheitaUUID = UUID.FromString("e3846744-2751-459b-97dc-31a5f54a98e6");

        private CancellationToken _tokenCancelamentoConexao;
        private CancellationTokenSource _tokenSourceCancelamentoConexao;

        private Stream _outputStream;
        private Stream _inputStream;
        private BluetoothSocket _bluetoothSocket;
        private BluetoothServerSocket _bluetoothServerSocket;

        /// <summary>
        /// Created lazily on first access and then reused for the rest of the process.
        /// </summary>
        public static BluetoothCliente Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BluetoothCliente();
                }

                return instance;
            }
        }

        private BluetoothCliente()
        {
            _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            Status = StatusBluetoothType.Desconectado;
        }

        /// <summary>
        /// Replaces the cancellation source with a fresh one; CancelaConexao cancels whichever
        /// source is current and skips the call while none exists.
        /// </summary>
        private void InicializaTokenCancelamento()
        {
            _tokenSourceCancelamentoConexao = new CancellationTokenSource();
            _tokenCancelamentoConexao = _tokenSourceCancelamentoConexao.Token;
        }

        /// <summary>
        /// Any state other than Desconectado means a socket or listener may still be open, so it is
        /// closed before a new listener is opened on the same service record.
        /// </summary>
        public async Task Conecta()
        {
            if (!Status.Equals(StatusBluetoothType.Desconectado))
            {
                CancelaConexao();
            }

            try
            {
                _bluetoothServerSocket = _bluetoothAdapter.ListenUsingRfcommWithServiceRecord(NomeSDP, ColheitaUUID);
                Status = StatusBluetoothType.Conectando;

                // allow 30s for device to connect
                _bluetoothSocket = await _bluetoothServerSocket.AcceptAsync(30000);

                // Streams and the Conectado state are set only when a socket was actually
                // returned.
                if(_bluetoothSocket != null)
                {
                    // conectado, o servidor deixa de aguardar e anunciar outras conexões
                    _bluetoothServerSocket.Close();
                    _inputStream = _bluetoothSocket.InputStream;
                    _outputStream = _bluetoothSocket.OutputStream;
                    Status = StatusBluetoothType.Conectado;
                }
            }
            catch (Exception e)
            {
                // The original error only reaches the console; callers receive a generic localized
                // message, after the connection has been torn down.
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.erro_comunicacao_bluetooth));
            }
        }

        // retorna o tamanho do arquivo a ser baixado
        public async Task<int> GetTamanhoDoArquivo()
        {
            byte[] bts = new byte[4];
            int tamanhoArquivo = -1;

            try
            {
                // o fluxo pode entregar os quatro bytes em mais de uma leitura
                var bytesLidos = 0;
                var lidosNestaIteracao = 0;

                // A read of 0 means the peer closed the stream, which ends the loop with fewer
                // than four bytes.
                while (bytesLidos < bts.Length && (lidosNestaIteracao = await _inputStream.ReadAsync(bts, bytesLidos, bts.Length - bytesLidos)) > 0)
                {
                    bytesLidos += lidosNestaIteracao;
                }

                if (bytesLidos == bts.Length)
                {
                    // Decoded in the platform byte order used by BitConverter; on a little-endian
                    // device the bytes 00 10 00 00 give 4096, so the peer must write the length in
                    // that same order.
                    tamanhoArquivo = BitConverter.ToInt32(bts, 0);
                }

                return tamanhoArquivo;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.erro_comunicacao_bluetooth));
            }
        }

        // envia a requisição para o computador
        public void EnviaRequiscao(int codigoRequisicao)
        {
            byte[] requisicao_bytes = BitConverter.GetBytes(codigoRequisicao);

            // manda as mensagens de requisição
            try
            {
                _outputStream.Write(requisicao_bytes, 0, requisicao_bytes.Length);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.erro_comunicacao_bluetooth));
            }
        }

        /// <summary>
        /// Sends the request, reads the announced size and accumulates chunks until that many bytes
        /// arrive; a size of 0 or -1 skips the loop and returns null, and so does an early
        /// disconnect.
        /// </summary>
        private async Task<byte[]> BaixaArquivo(int codigoRequiscao)
        {
            EnviaRequiscao(codigoRequiscao);
            var tamanhoDoArquivo = await GetTamanhoDoArquivo();

            byte[] databaseBytes = null;
            byte[] bloco = null;
            byte[] tmp = null;

            int readBytes = 0;
            byte[] buffer = new byte[1024];

            // realiza o download do banco de dados
            int numBytesLidosNestaIteracao = 0;

            while (readBytes < tamanhoDoArquivo)
            {
                try
                {
                    // Blocking read of up to 1024 bytes; the chunk size does not depend on how
                    // many bytes remain.
                    numBytesLidosNestaIteracao = _inputStream.Read(buffer, 0, buffer.Length);

                    // o outro dispositivo encerrou a conexão antes do fim do arquivo
                    if (numBytesLidosNestaIteracao <= 0)
                    {
                        throw new Java.IO.IOException();
                    }

                    readBytes += numBytesLidosNestaIteracao;

                    // The array grows by copying the whole buffer on each read; for 2500 bytes
                    // arriving as 1024, 1024 and 452, it goes from 1024 to 2048 to 2500 bytes.
                    if (databaseBytes == null && numBytesLidosNestaIteracao > 0)
                    {
                        databaseBytes = new byte[numBytesLidosNestaIteracao];

                        for (int ind = 0; ind < numBytesLidosNestaIteracao; ind++)
                        {
                            databaseBytes[ind] = buffer[ind];
                        }
                    }
                    else 
                    {
                        tmp = new byte[databaseBytes.Length + numBytesLidosNestaIteracao];
                        bloco = new byte[numBytesLidosNestaIteracao];

                        for (int i = 0; i < numBytesLidosNestaIteracao; i++)
                        {
                            bloco[i] = buffer[i];
                        }

                        databaseBytes.CopyTo(tmp, 0);
                        bloco.CopyTo(tmp, databaseBytes.Length);
                        databaseBytes = tmp;
                    }
                }
                catch (Java.IO.IOException e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    CancelaConexao();
                    // arquivo incompleto não é entregue como baixado
                    databaseBytes = null;
                    break;
                }
            }

            return databaseBytes;
        }

        public async Task BaixaListaOS()
        {
            // A successful download replaces the local OS database with the received bytes; a null
            // result becomes a localized error.
            var lista = await BaixaArquivo(ConstantesColheita.RequisicaoGetOS);

            if (lista != null)
            {
                ControleArquivoBancoOS.Instance.SubstituiBancoDeDados(lista);
            }
            else
            {
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.falha_ao_ler_lista_os));
            }
        }

        /// <summary>
        /// Returns the raw database bytes and leaves storing them to the caller.
        /// </summary>
        public async Task<byte[]> BaixaBancoSqlite()
        {
            var sqlite = await BaixaArquivo(ConstantesColheita.RequisicaoGetBanco);

            if (sqlite != null)
            {
                return sqlite;
            }
            else
            {
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.falha_ao_ler_banco_db));
            }
        }

        /// <summary>
        /// Sends no request and reads no length, so the caller must have done both beforehand and
        /// pass the size in; unlike BaixaArquivo it is fully synchronous.
        /// </summary>
        public byte[] BaixaAtualizacaoApk(int tamanhoDoArquivo, CarregamentoDeterminado carregamento)
        {
            byte[] apkBytes = null;
            byte[] tmp = null;
            byte[] bloco = null;

            int readBytes = 0;
            byte[] buffer = new byte[1024];

            // realiza o download do apk
            int numBytesLidosNestaIteracao = 0;

            while (readBytes < tamanhoDoArquivo)
            {
                try
                {
                    numBytesLidosNestaIteracao = _inputStream.Read(buffer, 0, buffer.Length);

                    // o outro dispositivo encerrou a conexão antes do fim do arquivo
                    if (numBytesLidosNestaIteracao <= 0)
                    {
                        throw new Java.IO.IOException();
                    }

                    readBytes += numBytesLidosNestaIteracao;
                    // Progress is reported per chunk with the bytes just read, so the progress
                    // indicator adds these counts up itself.
                    carregamento.Atualiza(numBytesLidosNestaIteracao);

                    if (apkBytes == null && numBytesLidosNestaIteracao > 0)
                    {
                        apkBytes = new byte[numBytesLidosNestaIteracao];

                        for (int ind = 0; ind < numBytesLidosNestaIteracao; ind++)
                        {
                            apkBytes[ind] = buffer[ind];
                        }
                    }
                    else
                    {
                        tmp = new byte[apkBytes.Length + numBytesLidosNestaIteracao];
                        bloco = new byte[numBytesLidosNestaIteracao];

                        for (int i = 0; i < numBytesLidosNestaIteracao; i++)
                        {
                            bloco[i] = buffer[i];
                        }

                        apkBytes.CopyTo(tmp, 0);
                        bloco.CopyTo(tmp, apkBytes.Length);
                        apkBytes = tmp;
                    }
                }
                catch (Java.IO.IOException e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    CancelaConexao();
                    // arquivo incompleto não é entregue como baixado
                    apkBytes = null;
                    break;
                }
            }

            // A disconnect or an initial size of 0 leaves the array null, which becomes a
            // localized error instead of a partial APK.
            if (apkBytes != null)
            {
                return apkBytes;
            }
            else
            {
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.falha_ler_apk));
            }
        }

        /// <summary>
        /// The message is the request code, then the 4-byte length of the database, then the
        /// database bytes, all in that order on the same stream.
        /// </summary>
        public void EnviaApontamentos(byte[] bancoSqlite)
        {
            EnviaRequiscao(ConstantesColheita.RequisicaoEnviaBoletins);

            try
            {
                byte[] databaseLen = BitConverter.GetBytes(bancoSqlite.Length);
                _outputStream.Write(databaseLen, 0, databaseLen.Length);
                _outputStream.Write(bancoSqlite, 0, bancoSqlite.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
                // Unlike the other methods, the caught exception itself is rethrown instead of a
                // generic localized message.
                throw e;
            }
        }

        /// <summary>
        /// Safe to call when nothing is open because each member is null-checked; Status becomes
        /// Desconectado in every case, so Conecta will not close them again.
        /// </summary>
        public void CancelaConexao()
        {
            _tokenSourceCancelamentoConexao?.Cancel();
            _bluetoothServerSocket?.Close();
            _bluetoothSocket?.Close();
            Status = StatusBluetoothType.Desconectado;
        }
    }
}

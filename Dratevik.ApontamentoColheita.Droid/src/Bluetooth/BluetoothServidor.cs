using Android.Bluetooth;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Java.Util;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Dratevik.ApontamentoColheita.Droid.Bluetooth
{
    /// <summary>
    /// Serving side of BluetoothCliente's protocol: connects to the device that listens, reads its
    /// request codes (Int32), answers each file with its length (Int32) and bytes, and receives
    /// its logs the same way.
    /// </summary>
    public class BluetoothServidor
    {
        private BluetoothAdapter _bluetoothAdapter;
        public StatusBluetoothType Status { get; set; }
        private readonly UUID ColheitaUUID = UUID.FromString("e3846744-2751-459b-97dc-31a5f54a98e6");

        private Stream _outputStream;
        private Stream _inputStream;
        private BluetoothSocket _bluetoothSocket;

        public BluetoothServidor()
        {
            _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            Status = StatusBluetoothType.Desconectado;
        }

        // conecta ao dispositivo que aguarda a conexão; sem conexão o Status fica Desconectado
        public async Task Conecta(BluetoothDevice dispositivo)
        {
            try
            {
                Status = StatusBluetoothType.Conectando;

                // a busca de dispositivos deixa a conexão lenta
                _bluetoothAdapter.CancelDiscovery();

                _bluetoothSocket = dispositivo.CreateRfcommSocketToServiceRecord(ColheitaUUID);
                await _bluetoothSocket.ConnectAsync();

                _inputStream = _bluetoothSocket.InputStream;
                _outputStream = _bluetoothSocket.OutputStream;
                Status = StatusBluetoothType.Conectado;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
            }
        }

        // lê o código da requisição enviada pelo outro dispositivo
        public async Task<int> LeiaRequisicao()
        {
            var requisicao = await LeBytes(4);

            return BitConverter.ToInt32(requisicao, 0);
        }

        // envia o tamanho do arquivo e depois o arquivo
        public void EnviaDados(byte[] arquivo)
        {
            try
            {
                byte[] tamanhoArquivo = BitConverter.GetBytes(arquivo.Length);
                _outputStream.Write(tamanhoArquivo, 0, tamanhoArquivo.Length);
                _outputStream.Write(arquivo, 0, arquivo.Length);
                _outputStream.Flush();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.erro_comunicacao_bluetooth));
            }
        }

        // recebe o banco de dados com os apontamentos do outro dispositivo
        public async Task<byte[]> BaixaApontamentos()
        {
            var tamanhoArquivo = BitConverter.ToInt32(await LeBytes(4), 0);

            return await LeBytes(tamanhoArquivo);
        }

        private async Task<byte[]> LeBytes(int quantidade)
        {
            byte[] bytes = new byte[quantidade];
            int bytesLidos = 0;

            try
            {
                while (bytesLidos < quantidade)
                {
                    var lidosNestaIteracao = await _inputStream.ReadAsync(bytes, bytesLidos, quantidade - bytesLidos);

                    // o outro dispositivo encerrou a conexão
                    if (lidosNestaIteracao <= 0)
                    {
                        throw new IOException();
                    }

                    bytesLidos += lidosNestaIteracao;
                }

                return bytes;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                CancelaConexao();
                throw new Exception(Android.App.Application.Context.GetText(Resource.String.erro_comunicacao_bluetooth));
            }
        }

        public void CancelaConexao()
        {
            _bluetoothSocket?.Close();
            Status = StatusBluetoothType.Desconectado;
        }
    }
}

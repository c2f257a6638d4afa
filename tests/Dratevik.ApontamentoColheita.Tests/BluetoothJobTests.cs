using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.ApontamentoColheita.Droid.Bluetooth;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Core.Dao;
using Plugin.Connectivity;
using SQLite;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// J11: this process is the fetching device (no network); a second process started from
    /// this assembly's Main is the serving device, each with its own data folder and screens.
    /// </summary>
    public class BluetoothJobTests
    {
        private const string Apk = "DRATEVIK_ApontamentoColheita.apk";

        /// <summary>A new device registered on the settings screen and signed in.</summary>
        private static void NovoDispositivoEntra(string urlHub, string usuario, string senha)
        {
            Aplicativo.Inicia();
            var configuracoes = Aplicativo.Tela<ConfiguracoesActivity>();
            configuracoes.FindViewById<EditText>(Resource.Id.edt_nome_dispositivo).Text = "COLETOR-" + usuario;
            configuracoes.FindViewById<EditText>(Resource.Id.edt_url_hub).Text = urlHub;
            configuracoes.FindViewById<EditText>(Resource.Id.edt_codigo_empresa).Text = "1";
            configuracoes.FindViewById<Button>(Resource.Id.btn_validar).PerformClick();
            CampoFixture.Espera(() => AndroidHost.TopActivity is BaseLoginActivity);
            CampoFixture.Entra(usuario, senha);
        }

        private static NavigationView Menu() => Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view);

        private static void Aguarda(Func<bool> condicao) => Assert.True(AndroidHost.WaitFor(condicao, 120000),
            "tela: " + AndroidHost.TopActivity + " / " + string.Join(", ", AndroidHost.Dialogs.Select(d => d + " " + d.FindViewById<TextView>(Resource.Id.txtMensagem)?.Text)));

        /// <summary>Once the order selection lists the hub's orders, asks for order 102's download.</summary>
        private static void Baixa102()
        {
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<SelecaoOSFragment>().Any(f => f.ViewModel.OrdensServicoFiltradas?.Count == 2));
            Aplicativo.Fragmento<SelecaoOSFragment>().ViewModel.OrdensServicoFiltradas.Single(o => o.Codigo == 102).IsSelecionada = true;
            AndroidHost.TopActivity.SelectOptionsItem(Resource.Id.menu_download);
        }

        /// <summary>Prints the message dialog's text after LABEL and presses Ok.</summary>
        private static void Escreve(string rotulo) => Console.WriteLine(rotulo + Mensagem());

        /// <summary>Waits for the message dialog, presses Ok and gives its text.</summary>
        private static string Mensagem()
        {
            Aguarda(() => AndroidHost.TopDialog?.FindViewById<TextView>(Resource.Id.txtMensagem) != null);
            var texto = AndroidHost.TopDialog.FindViewById<TextView>(Resource.Id.txtMensagem).Text;
            ((AlertDialog)AndroidHost.TopDialog).PressButton(DialogButtonType.Positive);
            return texto;
        }

        /// <summary>
        /// The serving device: ana downloads order 102 from the hub, keeps a package to hand on, opens
        /// the Bluetooth server screen and, once the other device listens, connects to it and serves
        /// until the link drops; then prints the screen's message, and the message that answers a new
        /// download from the hub.
        /// </summary>
        public static int Main(string[] args)
        {
            string urlHub = args[0], sinais = args[1];
            NovoDispositivoEntra(urlHub, "ana", "1234");
            Baixa102();
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any());
            File.WriteAllBytes(Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path, Apk), new byte[] { 9, 8, 7 });

            Menu().SelectItem(Resource.Id.nav_dispositivos);
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<ServidorBluetoothFragment>().Any());
            File.WriteAllText(Path.Combine(sinais, "pronto"), System.Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"));
            Aguarda(() => File.Exists(Path.Combine(sinais, "escutando")));

            var tela = Aplicativo.Fragmento<ServidorBluetoothFragment>().View;
            tela.FindViewById<FloatingActionButton>(Resource.Id.fabBuscaDispositivos).PerformClick();
            var pareados = tela.FindViewById<ListView>(Resource.Id.listViewDispositivosPareados);
            Aguarda(() => pareados.Adapter?.Count == 1);
            pareados.PerformItemClick(0);

            Escreve("MENSAGEM:");

            Menu().SelectItem(Resource.Id.nav_pesquisa);
            Baixa102();
            Escreve("DOWNLOAD:");
            return 0;
        }

        [Fact]
        public void J11_ServidorEntregaOrdensBancoEPacoteERecebeOsApontamentosDoOutro()
        {
            using (var hub = new HubDeTeste())
            {
                var sinais = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dratevik-j11-" + Guid.NewGuid().ToString("N"))).FullName;
                System.Environment.SetEnvironmentVariable("ANDROID_BLUETOOTH_DIR", Path.Combine(sinais, "bluetooth"));
                var inicio = new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (var argumento in new[] { typeof(BluetoothJobTests).Assembly.Location, hub.Url, sinais })
                    inicio.ArgumentList.Add(argumento);
                var servidor = Process.Start(inicio);
                var saida = servidor.StandardOutput.ReadToEndAsync();
                var erros = servidor.StandardError.ReadToEndAsync();
                try
                {
                    NovoDispositivoEntra(hub.Url, "ana", "1234");
                    CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<SelecaoOSFragment>().Any());
                    Aguarda(() => File.Exists(Path.Combine(sinais, "pronto")) || servidor.HasExited);
                    Assert.False(servidor.HasExited, servidor.HasExited ? saida.Result + erros.Result : null);
                    Busca(sinais);
                    Assert.Equal(Application.Context.GetText(Resource.String.message_upload_sucesso), Mensagem());
                    // Android tells of the dropped link: the menu answers, not the order selection left before.
                    AndroidHost.SendBroadcast(new Intent(BluetoothDevice.ActionAclDisconnected));
                    Assert.Equal(Application.Context.GetText(Resource.String.message_conexao_cancelada), Mensagem());
                    BluetoothCliente.Instance.CancelaConexao();

                    // The link dropped: the serving screen ends with the app's message; the received log is
                    // pending, so a new download there is refused and its database keeps the log.
                    Assert.True(servidor.WaitForExit(60000));
                    Assert.Contains("MENSAGEM:" + Application.Context.GetText(Resource.String.erro_comunicacao_bluetooth), saida.Result);
                    Assert.Contains("DOWNLOAD:" + AppResource.mensagemFacaUploadBoletins, saida.Result);
                    var pastaServidor = File.ReadAllText(Path.Combine(sinais, "pronto"));
                    using (var banco = new SQLiteConnection(Path.Combine(pastaServidor, ControleArquivoBanco.NomeArquivoSqlite)))
                        Assert.Contains(banco.Table<BoletimColheitaEntity>().ToList(), b => b.QtdProducao == 7 && b.CodigoOperacaoProgramadaCol == 1002);

                    // A serving device that drops the link amid the package: the progress closes, the failure is told.
                    using (var outro = ConectaOutro(Resource.Id.nav_atualizacao, TipoMensagemType.SolicitaAtualizacaoAPK))
                    {
                        outro.OutputStream.Write(BitConverter.GetBytes(2048));
                        outro.OutputStream.Write(new byte[1000]);
                    }
                    Assert.Equal(Application.Context.GetText(Resource.String.falha_ler_apk), Mensagem());
                    Assert.DoesNotContain(AndroidHost.ShowingDialogs, d => d is ProgressDialog);

                    // Upload asked with Bluetooth off: once it is on, the logs are sent.
                    new BoletimColheitaService().Salvar(new BoletimColheita { CodigoOperacaoProgramadaCol = 1002, CodigoTurno = 1, CodigoFuncionarioDigitador = 50, CodigoFuncionarioOperador = 50,
                        CodigoAssocEquipamento = 1, DataOperacao = DateTime.Today, DataHoraIniOperacao = DateTime.Today.AddHours(10), DataHoraFimOperacao = DateTime.Today.AddHours(11), QtdProducao = 3 });
                    BluetoothAdapter.DefaultAdapter.Enabled = false;
                    using (var outro = ConectaOutro(Resource.Id.nav_upload_boletins, TipoMensagemType.EnviaApontamentos))
                        outro.InputStream.ReadExactly(new byte[LeInteiro(outro)]);
                    Assert.Equal(Application.Context.GetText(Resource.String.message_upload_sucesso), Mensagem());
                }
                finally
                {
                    ConnectivityImplementation.Conectado = null;
                    System.Environment.SetEnvironmentVariable("ANDROID_BLUETOOTH_DIR", null);
                    BluetoothCliente.Instance.CancelaConexao();
                    if (!servidor.HasExited)
                        servidor.Kill();
                    servidor.Dispose();
                }
            }
        }

        /// <summary>Picks ITEM of the menu and, once the app listens, connects to it as a serving device does and reads the REQUEST.</summary>
        private static BluetoothSocket ConectaOutro(int item, TipoMensagemType requisicao)
        {
            Menu().SelectItem(item);
            Aguarda(() => BluetoothCliente.Instance.Status == StatusBluetoothType.Conectando);
            var outro = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(BluetoothAdapter.DefaultAdapter.Address).CreateRfcommSocketToServiceRecord(Java.Util.UUID.FromString("e3846744-2751-459b-97dc-31a5f54a98e6"));
            outro.Connect();
            Assert.Equal((int)requisicao, LeInteiro(outro));
            return outro;
        }

        private static int LeInteiro(BluetoothSocket socket)
        {
            var bytes = new byte[4];
            socket.InputStream.ReadExactly(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>The fetching device, ana signed in: loses the network, and fetches and sends over Bluetooth.</summary>
        private static void Busca(string sinais)
        {
            ConnectivityImplementation.Conectado = false;

            // Without network the order selection fetches the other device's list.
            Menu().SelectItem(Resource.Id.nav_pesquisa);
            Aguarda(() => BluetoothCliente.Instance.Status == StatusBluetoothType.Conectando);
            File.WriteAllText(Path.Combine(sinais, "escutando"), "");
            Aguarda(() => AndroidHost.VisibleFragments.OfType<SelecaoOSFragment>().Any(f => f.ViewModel.TodasOrdensServico?.Count > 0));
            var ordem = Assert.Single(Aplicativo.Fragmento<SelecaoOSFragment>().ViewModel.TodasOrdensServico);
            Assert.Equal(102, ordem.Codigo);
            ordem.IsSelecionada = true;
            AndroidHost.TopActivity.SelectOptionsItem(Resource.Id.menu_download);
            Aguarda(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any(f => f.ViewModel.OperacoesProgramadasAgrupadas?.Count > 0));
            using (var banco = new SQLiteConnection(ControleArquivoBanco.Instance.Path))
                Assert.Equal(1002, banco.Table<OperacaoProgramadaEntity>().Single().Codigo);

            var pacote = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path, Apk);
            Menu().SelectItem(Resource.Id.nav_atualizacao);
            Aguarda(() => File.Exists(pacote) && File.ReadAllBytes(pacote).SequenceEqual(new byte[] { 9, 8, 7 }));

            var servico = new BoletimColheitaService();
            servico.Salvar(new BoletimColheita { CodigoOperacaoProgramadaCol = 1002, CodigoTurno = 1, CodigoFuncionarioDigitador = 50, CodigoFuncionarioOperador = 50,
                CodigoAssocEquipamento = 1, DataOperacao = DateTime.Today, DataHoraIniOperacao = DateTime.Today.AddHours(8), DataHoraFimOperacao = DateTime.Today.AddHours(9), QtdProducao = 7 });
            Menu().SelectItem(Resource.Id.nav_upload_boletins);
            Aguarda(() => servico.ContaBoletinsParaUpload() == 0);
        }
    }
}

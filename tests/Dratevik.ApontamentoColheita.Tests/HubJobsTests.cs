/*
 * End-to-end tests that drive the Android app through its screens. J2, J3 and J5 start a fresh
 * device against their own HubDeTeste, while J10 and J12 share the field data and hub of the class
 * fixture. Static helpers fill in and press widgets found by resource id, wait with
 * CampoFixture.Espera, and read the app's message dialog, pressing Ok so the next step starts with
 * no dialog open. Host switches such as connectivity and battery charge are put back in finally
 * blocks, so later tests run under normal conditions.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Support.Design.Widget;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using Plugin.Battery;
using Plugin.Connectivity;
using SQLite;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>J2, J3, J5 on a fresh device against their own hub; J10 and J12 on the field data (CampoFixture).</summary>
    public class HubJobsTests : IClassFixture<CampoFixture>
    {
        /// <summary>
        /// xUnit shares one instance across this class's tests, so J10 and J12 work on the same
        /// signed-in data and hub.
        /// </summary>
        private readonly CampoFixture _campo;

        public HubJobsTests(CampoFixture campo)
        {
            _campo = campo;
        }

        /// <summary>The settings screen of a fresh device filled in and validated.</summary>
        private static void Valida(string url, string empresa)
        {
            // Fills in the device name, hub URL and company code and then presses Validar. Callers
            // read the outcome through Mensagem or by waiting for the login activity.
            var configuracoes = Aplicativo.Tela<ConfiguracoesActivity>();
            configuracoes.FindViewById<EditText>(Resource.Id.edt_nome_dispositivo).Text = "COLETOR-02";
            configuracoes.FindViewById<EditText>(Resource.Id.edt_url_hub).Text = url;
            configuracoes.FindViewById<EditText>(Resource.Id.edt_codigo_empresa).Text = empresa;
            configuracoes.FindViewById<Button>(Resource.Id.btn_validar).PerformClick();
        }

        /// <summary>
        /// Waits for the app's message dialog, presses Ok and gives its text. Looked up among all dialogs on screen:
        /// the view models make theirs while the previous activity is still the current one.
        /// </summary>
        private static string Mensagem()
        {
            AlertDialog dialogo = null;
            // Only dialogs that hold txtMensagem count, which leaves out progress dialogs, and
            // LastOrDefault takes the newest one.
            CampoFixture.Espera(() => (dialogo = AndroidHost.ShowingDialogs.OfType<AlertDialog>().LastOrDefault(d => d.FindViewById(Resource.Id.txtMensagem) != null)) != null);
            var texto = dialogo.FindViewById<TextView>(Resource.Id.txtMensagem).Text;
            // Pressing Positive closes the dialog, so the next Mensagem call waits for a new
            // message and does not read this one again.
            dialogo.PressButton(DialogButtonType.Positive);
            return texto;
        }

        private static void TentaEntrar(string usuario, string senha)
        {
            // Works on the login fragment's view. The caller then sees the result as a message
            // dialog or as navigation.
            var login = Aplicativo.Fragmento<LoginFragment>().View;
            login.FindViewById<EditText>(Resource.Id.edt_usuario).Text = usuario;
            login.FindViewById<EditText>(Resource.Id.edt_senha).Text = senha;
            login.FindViewById<Button>(Resource.Id.btn_login).PerformClick();
        }

        /// <summary>
        /// The navigation drawer that J10 and J12 use to reach upload, the bulletin look-up and
        /// update.
        /// </summary>
        private static NavigationView Menu() => Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view);

        [Fact]
        public void J2_ValidarRegistraODispositivoGuardaAConfiguracaoEAbreOLogin()
        {
            using (var hub = new HubDeTeste())
            {
                Aplicativo.Inicia();
                // A URL path the hub does not serve gives the URL-not-found message instead of a
                // registration.
                Valida(hub.Url + "/outro", "1");
                Assert.Equal(AppResource.mensagemErroUrlNaoEncontrada, Mensagem());
                // Company 2 holds new devices: registered, told to have it released, then the login.
                Valida(hub.Url, "2");
                Assert.Equal(AppResource.mensagemAutorizeDispositivo, Mensagem());
                CampoFixture.Espera(() => AndroidHost.TopActivity is BaseLoginActivity);

                // Starting again gives a new settings screen. Company 1 releases new devices, so
                // validating leads straight to login.
                Aplicativo.Inicia();
                Valida(hub.Url, "1");
                CampoFixture.Espera(() => AndroidHost.TopActivity is BaseLoginActivity);
                var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();
                Assert.Equal("CHAVE-1", configuracao.ChaveRegistro);
                Assert.Equal(hub.Url, configuracao.UrlHub);
                // Single also proves that exactly one device was registered for company 1, and its
                // id and name must match what the app saved.
                var dispositivo = hub.Dados()["dispositivos"].AsArray().Single(d => (int)d["empresa"] == 1);
                Assert.Equal(configuracao.IdDispositivo, (string)dispositivo["id"]);
                Assert.Equal("COLETOR-02", (string)dispositivo["nome"]);
            }
        }

        [Fact]
        public void J3_EntrarConfereASenhaCriptografadaDaTabelaDoHub()
        {
            using (var hub = new HubDeTeste())
            {
                // No user table yet and no network: the first sign-in must be online.
                Aplicativo.IniciaNoLogin(hub.Url);
                ConnectivityImplementation.Conectado = false;
                try
                {
                    TentaEntrar("bruno", "4321");
                    Assert.Equal(AppResource.mensagemAlertaFacaLoginOnline, Mensagem());
                }
                finally
                {
                    // Reset in finally so that later tests do not run offline when the assertion
                    // fails.
                    ConnectivityImplementation.Conectado = null;
                }

                Aplicativo.Inicia();
                Valida(hub.Url, "1");
                CampoFixture.Espera(() => AndroidHost.TopActivity is BaseLoginActivity);

                // An empty user, an empty password and a wrong password each get their own message
                // before any correct attempt is made.
                TentaEntrar("", "4321");
                Assert.Equal(AppResource.mensagemPreenchaUsuario, Mensagem());
                TentaEntrar("bruno", "");
                Assert.Equal(AppResource.mensagemPreenchaSenha, Mensagem());
                TentaEntrar("bruno", "1234");
                Assert.Equal(AppResource.mensagemErroLoginInvalido, Mensagem());
                // With the device's release withdrawn, even the right password is answered with
                // the device-not-registered message.
                hub.AlteraDados(dados => dados["dispositivos"][0]["liberado"] = false);
                TentaEntrar("bruno", "4321");
                Assert.Equal(AppResource.mensagemErroDispositivoNaoEstaCadastrado, Mensagem());

                hub.AlteraDados(dados => dados["dispositivos"][0]["liberado"] = true);
                TentaEntrar("bruno", "4321");
                CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<SelecaoOSFragment>().Any());
                // Code 2 is the second user in hub.json, so the session holds the row the hub
                // returned.
                Assert.Equal(2, SessaoUsuario<Usuario>.Usuario.Codigo);
            }
        }

        [Fact]
        public void J5_SelecaoListaAsOrdensDoHubEBaixaOBancoDaEscolhida()
        {
            using (var hub = new HubDeTeste())
            {
                // A table filtered by operation that comes before the operations' own table.
                File.AppendAllText(Path.Combine(hub.Pasta, "dados.sql"), "INSERT INTO CFG_ASSOC_FAM_EQUIP_OPER_PROG VALUES (1, 1001, 70), (2, 1002, 70);");
                // Order 101 is rewritten without its reference date. It is still one of the two
                // orders listed.
                hub.AlteraDados(dados => dados["ordensServico"][0] = JsonNode.Parse("""{ "empresa": 1, "cdOrdemServ": 101, "dcrOrdemServ": "Corte" }"""));
                Aplicativo.Inicia();
                Valida(hub.Url, "1");
                CampoFixture.Espera(() => AndroidHost.TopActivity is BaseLoginActivity);
                CampoFixture.Entra("ana", "1234");
                // Waits until both company-1 orders are loaded; order 201 belongs to company 2 and
                // is never listed.
                CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<SelecaoOSFragment>().Any(f => f.ViewModel.OrdensServicoFiltradas?.Count == 2));

                // The search skips the order with no date, contract or supplier; typed while a pull to refresh reloads the list, it waits for it.
                var selecao = Aplicativo.Fragmento<SelecaoOSFragment>().ViewModel;
                // The text matches only order 102.
                selecao.FiltroPesquisa = "Baldeio";
                Assert.Equal(102, Assert.Single(selecao.OrdensServicoFiltradas).Codigo);
                selecao.ReloadCommand.Execute(null);
                selecao.FiltroPesquisa = "e";
                // The wait ends only once the list exists again and no progress dialog is showing,
                // so the empty filter that follows applies to the reloaded list.
                CampoFixture.Espera(() => selecao.TodasOrdensServico != null && !AndroidHost.ShowingDialogs.Any(d => d is ProgressDialog));
                selecao.FiltroPesquisa = "";

                var ordens = selecao.OrdensServicoFiltradas;
                Assert.Equal(new[] { 101, 102 }, ordens.Select(o => o.Codigo));
                // Selects the second order, 102, and then presses download, which replaces the
                // device database with that order's data.
                ordens[1].IsSelecionada = true;
                AndroidHost.TopActivity.SelectOptionsItem(Resource.Id.menu_download);
                CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any());

                // Opens the app's own database file directly to check what the download wrote.
                using (var banco = new SQLiteConnection(ControleArquivoBanco.Instance.Path))
                {
                    // Only operation 1002 is kept, and the association table keeps only its row,
                    // even though the 1001 row was also in the script.
                    Assert.Equal(1002, banco.Table<OperacaoProgramadaEntity>().Single().Codigo);
                    Assert.Equal(1002, banco.Table<AssocFamiliaEquipOpeProgEntity>().Single().CodigoOperacaoProgramadaCol);
                    // Both users of company 1 are downloaded along with the order.
                    Assert.Equal(new[] { "ana", "bruno" }, banco.Table<UsuarioEntity>().OrderBy(u => u.Codigo).ToList().Select(u => u.Login));
                }
            }
        }

        [Fact]
        public void J10_EnviarBoletinsPendentesEntregaAoHubEZeraAsPendencias()
        {
            // Starts the shared device at login. The operations screen appearing shows that
            // sign-in is finished.
            _campo.IniciaNoLogin();
            CampoFixture.Entra("bruno", "4321");
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any());
            var servico = new BoletimColheitaService();
            // Local helper that saves one pending bulletin for operation 1001, running today from
            // hour to hour + 1 with the given production quantity.
            void Pendente(int hora, int quantidade) => servico.Salvar(new BoletimColheita { CodigoOperacaoProgramadaCol = 1001, CodigoFrenteOperacao = 5, CodigoTurno = 1,
                CodigoFuncionarioDigitador = 51, CodigoFuncionarioOperador = 51, CodigoAssocEquipamento = 1, DataOperacao = DateTime.Today,
                DataHoraIniOperacao = DateTime.Today.AddHours(hora), DataHoraFimOperacao = DateTime.Today.AddHours(hora + 1), QtdProducao = quantidade });
            Pendente(8, 7);
            // Received logs are counted first because other tests may already have posted to the
            // shared hub.
            int antes = _campo.Hub.Recebidos().Length;
            Assert.Equal(1, servico.ContaBoletinsParaUpload());
            // The look-up is left with Back before sending: Ok on the success message must not reach for its fragment.
            void AbreConsulta()
            {
                Menu().SelectItem(Resource.Id.nav_consulta_boletins);
                // The wait also needs no dialog on top and a loaded list, so the Back that follows
                // closes the fragment and not a progress dialog.
                CampoFixture.Espera(() => AndroidHost.TopDialog == null && AndroidHost.VisibleFragments.OfType<ConsultaApontamentoStartStopFragment>().Any(f => f.ViewModel.ListaBoletinsColheita != null));
            }
            AbreConsulta();
            AndroidHost.Back();
            Assert.Empty(AndroidHost.VisibleFragments.OfType<ConsultaApontamentoStartStopFragment>());

            Menu().SelectItem(Resource.Id.nav_upload_boletins);

            // Sending runs in the background, so the test waits until the local count is zero and
            // the hub holds exactly one more record.
            CampoFixture.Espera(() => servico.ContaBoletinsParaUpload() == 0 && _campo.Hub.Recebidos().Length == antes + 1);
            var recebido = _campo.Hub.Recebidos().Last();
            Assert.Equal("7", (string)recebido.Element("QTD_PRODUCAO"));
            // The posted record carries quantity 7 and user attribute 2, the signed-in user.
            Assert.Equal("2", (string)recebido.Attribute("usuario"));
            Assert.Equal(Application.Context.GetText(Resource.String.message_upload_sucesso), Mensagem());
            Assert.Null(AndroidHost.TopDialog);
            // The menu title ends with the pending count in parentheses, which must reach (0).
            CampoFixture.Espera(() => Menu().Menu.FindItem(Resource.Id.nav_upload_boletins).TitleFormatted.ToString().EndsWith("(0)"));

            // With the look-up still open, Ok on the success message reloads it.
            Pendente(10, 3);
            AbreConsulta();
            var consulta = Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().ViewModel;
            var listada = consulta.ListaBoletinsColheita;
            Menu().SelectItem(Resource.Id.nav_upload_boletins);
            Assert.Equal(Application.Context.GetText(Resource.String.message_upload_sucesso), Mensagem());
            // A new list object shows that pressing Ok reloaded the look-up.
            Assert.NotSame(listada, consulta.ListaBoletinsColheita);

            // The resend dialog of a sent log, left with Back, opens again.
            var lista = Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().View.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_consulta_apontamento_start_stop_recycler);
            // Waits until the first row is bound and its upload icon is visible before tapping it.
            CampoFixture.Espera(() => lista.FindViewHolderForAdapterPosition(0)?.ItemView.FindViewById<ImageView>(Resource.Id.iv_upload).Visibility == ViewStates.Visible);
            // Taps the first row's upload icon and returns the requested button from the dialog on
            // top, or null when no dialog is showing.
            Button Reenvia(int botao)
            {
                lista.FindViewHolderForAdapterPosition(0).ItemView.FindViewById<ImageView>(Resource.Id.iv_upload).PerformClick();
                return AndroidHost.TopDialog?.FindViewById<Button>(botao);
            }
            Assert.NotNull(Reenvia(Resource.Id.bt_sim));
            // Back closes the dialog, the second tap must open it again, and its cancel button
            // then closes it.
            AndroidHost.Back();
            Reenvia(Resource.Id.bt_cancela_reenvio_apontamento).PerformClick();
            Assert.Null(AndroidHost.TopDialog);
        }

        [Fact]
        public void J12_AtualizarBaixaOPacoteMaisNovoEPedeAInstalacao()
        {
            var pacotes = Path.Combine(_campo.Hub.Pasta, "pacotes", HubDeTeste.NamespaceApp);
            // With packages 2 and 10, the expected download is the bytes of 10.apk, so package
            // names are compared as numbers; compared as text, 10 would sort before 2.
            File.WriteAllBytes(Path.Combine(pacotes, "2.apk"), new byte[] { 2 });
            File.WriteAllBytes(Path.Combine(pacotes, "10.apk"), new byte[] { 1, 0, 1, 0 });
            // The cast reaches the host's battery so the test can set its charge.
            var bateria = (BatteryImplementation)CrossBattery.Current;
            _campo.IniciaNoLogin();
            CampoFixture.Entra("bruno", "4321");
            // The package is saved under the public Downloads folder with a fixed file name.
            var baixado = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path, "DRATEVIK_ApontamentoColheita.apk");
            try
            {
                // 9 % is refused with the battery message; 12 % is allowed while charging.
                bateria.RemainingChargePercent = 9;
                Atualiza();
                Assert.Equal(Application.Context.GetText(MobileFramework.Droid.Resource.String.mensagemBateriaBaixaParaDownload), Mensagem());
                // A refused download leaves no file behind.
                Assert.False(File.Exists(baixado));

                bateria.RemainingChargePercent = 12;
                Atualiza();
                // The install request shows up as an intent that the host records.
                CampoFixture.Espera(() => AndroidHost.Intents.Any(i => i.Action == Intent.ActionInstallPackage));
                // Started from the application context, the installer needs a new task as well as the read grant.
                Assert.Equal(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask, AndroidHost.Intents.Last(i => i.Action == Intent.ActionInstallPackage).Flags);
                Assert.Equal(new byte[] { 1, 0, 1, 0 }, File.ReadAllBytes(baixado));
            }
            finally
            {
                // Full charge is restored so later tests are not refused downloads.
                bateria.RemainingChargePercent = 100;
            }
        }

        /// <summary>
        /// Opens the update item and presses Sim once the confirmation dialog shows that button.
        /// </summary>
        private static void Atualiza()
        {
            Menu().SelectItem(Resource.Id.nav_atualizacao);
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<Button>(Resource.Id.btnSim) != null);
            AndroidHost.TopDialog.FindViewById<Button>(Resource.Id.btnSim).PerformClick();
        }
    }
}

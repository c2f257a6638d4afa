/*
 * Runs the field workflows end to end through the app's real screens, against a local hub loaded
 * with extra field rows. CampoFixture builds one downloaded data folder for the whole class. Each
 * test calls IniciaNoLogin to start on a private copy of that folder, then signs in, moves through
 * the screens by clicking views and menus, and waits for each change with Espera. Results are
 * checked three ways: through the screens' view models, by reading the local database through the
 * services, and by reading the hub's received messages after an upload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using SQLite;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// Once for the field jobs: the hub (HubDeTeste) with the field rows below added to its orders' data,
    /// the app started on a fresh data folder, the device registered on the settings screen, bruno signed
    /// in and both orders downloaded on the order selection screen. Each test starts the app again on a
    /// copy of that data folder.
    /// </summary>
    public sealed class CampoFixture : IDisposable
    {
        /// <summary>
        /// The rows the tests rely on are the order names that the filters and grouping show,
        /// employees 50 and 51, one equipment and one turn, stop codes 10 and 11, and material 900.
        /// The orders' tree volume of 0.5 is what the recorded volumes are derived from.
        /// </summary>
        private const string DadosDeCampo = """

            UPDATE PLA_OPERACAO_PROGRAMADA_COL SET DCR_ORDEM_SERVICO = CASE CD_ORDEM_SERVICO WHEN 101 THEN 'OS Corte' ELSE 'OS Baldeio' END,
              DATA_PREVISTA = '2026-12-01 00:00:00', VLR_PRODUCAO_PREVISTA = 100, VLR_VOLUME_ARVORE = 0.5, CD_UNIDADE = 1;
            INSERT INTO PLA_FRENTE_OPERACAO VALUES (5, 'Frente Boa Vista', 100, 'N', 'S', 'R');
            INSERT INTO CFG_FUNCIONARIO VALUES (50, 5, 500, 'Ana', '2020-01-01 00:00:00', NULL), (51, 5, 501, 'Bruno', '2020-01-01 00:00:00', NULL);
            INSERT INTO CFG_TURNO VALUES (1, 'Turno Integral', 100, '2020-01-01 00:00:00', '2020-01-01 23:59:59', 24);
            INSERT INTO CFG_EQUIPAMENTO VALUES (1, 700, 5, 'Harvester 01', 'Harvester', 70, 100, '2020-01-01 00:00:00', NULL, 30);
            INSERT INTO CFG_PARADA VALUES (1, 10, 70, 'Abastecimento', 'Operacional', 'O', 'S', 'N', 'S'), (2, 11, 70, 'Manutenção', 'Mecânica', 'M', 'S', 'S', 'N');
            INSERT INTO CFG_MATERIAL VALUES (10, 900, 'Óleo diesel');
            INSERT INTO CFG_ASSOC_USUARIO_UNID_GESTAO VALUES (2, 2, 10);
            """;

        /// <summary>
        /// The hub is public so tests can count and read the messages it received before and after
        /// an upload.
        /// </summary>
        public readonly HubDeTeste Hub = new HubDeTeste();
        /// <summary>
        /// Holds the data folder produced by the first app start, after registration and download;
        /// it is only copied from, never started on again.
        /// </summary>
        private readonly string _modelo;

        public CampoFixture()
        {
            // The rows must be in the hub's data script before the app starts, because the
            // download inside this constructor is what brings them to the device.
            File.AppendAllText(Path.Combine(Hub.Pasta, "dados.sql"), DadosDeCampo);
            _modelo = Aplicativo.Inicia();
            var configuracoes = Aplicativo.Tela<ConfiguracoesActivity>();
            configuracoes.FindViewById<EditText>(Resource.Id.edt_nome_dispositivo).Text = "COLETOR-01";
            configuracoes.FindViewById<EditText>(Resource.Id.edt_url_hub).Text = Hub.Url;
            configuracoes.FindViewById<EditText>(Resource.Id.edt_codigo_empresa).Text = "1";
            configuracoes.FindViewById<EditText>(Resource.Id.edt_timeout_hub).Text = "30";
            // Validating the settings registers the device with the hub; the app then moves on to
            // its login screen, which is the next thing waited for.
            configuracoes.FindViewById<Button>(Resource.Id.btn_validar).PerformClick();
            Espera(() => AndroidHost.TopActivity is BaseLoginActivity);

            Entra("bruno", "4321");
            // The wait needs both orders to be listed, not just the fragment to be visible,
            // because the selection loop below marks whatever list exists at that moment.
            Espera(() => AndroidHost.VisibleFragments.OfType<SelecaoOSFragment>().Any(f => f.ViewModel.OrdensServicoFiltradas?.Count == 2));
            foreach (var ordem in Aplicativo.Fragmento<SelecaoOSFragment>().ViewModel.OrdensServicoFiltradas)
                ordem.IsSelecionada = true;
            // Downloading with both orders selected fills the local database that every test
            // copies.
            AndroidHost.TopActivity.SelectOptionsItem(Resource.Id.menu_download);
            Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any());
        }

        /// <summary>The app started on a copy of the downloaded data, on its login screen.</summary>
        public void IniciaNoLogin()
        {
            // Each call copies into a new GUID-named temporary folder, so records one test saves
            // never show up in another test.
            var pasta = Path.Combine(Path.GetTempPath(), "dratevik-campo-" + Guid.NewGuid().ToString("N"));
            foreach (var arquivo in Directory.GetFiles(_modelo, "*", SearchOption.AllDirectories))
            {
                // Relative paths keep the folder tree under the copy the same as it was in the
                // model folder.
                var destino = Path.Combine(pasta, Path.GetRelativePath(_modelo, arquivo));
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                File.Copy(arquivo, destino);
            }
            // Restarting on the copy leaves the model folder untouched.
            Aplicativo.Inicia(pasta);
            Aplicativo.Tela<BaseLoginActivity>();
        }

        public static void Entra(string usuario, string senha)
        {
            // Waits for the login fragment before typing, because right after a start or a logout
            // the screen may not be built yet.
            Espera(() => AndroidHost.VisibleFragments.OfType<LoginFragment>().Any());
            var login = Aplicativo.Fragmento<LoginFragment>().View;
            login.FindViewById<EditText>(Resource.Id.edt_usuario).Text = usuario;
            login.FindViewById<EditText>(Resource.Id.edt_senha).Text = senha;
            login.FindViewById<Button>(Resource.Id.btn_login).PerformClick();
            // Sign-in counts as finished only once MainActivity is on top; a rejected login fails
            // here with Espera's screen report.
            Espera(() => AndroidHost.TopActivity is MainActivity);
        }

        public static void Espera(Func<bool> condicao)
        {
            // On timeout the failure message names the top activity and the message text of every
            // open dialog, or the dialog itself when it has no message view, so a stuck flow shows
            // what it stopped on.
            Assert.True(AndroidHost.WaitFor(condicao), "tela: " + AndroidHost.TopActivity + " / " + string.Join(", ", AndroidHost.ShowingDialogs.Select(d => d.FindViewById<TextView>(Resource.Id.txtMensagem)?.Text ?? d.ToString())));
        }

        /// <summary>
        /// The hub is disposed once, after every test in the class has run.
        /// </summary>
        public void Dispose() => Hub.Dispose();
    }

    /// <summary>J6, J7, J8, J9, J13, J14 through the app's start and screens.</summary>
    public class CampoJobTests : IClassFixture<CampoFixture>
    {
        /// <summary>
        /// One fixture instance is shared by all tests in this class.
        /// </summary>
        private readonly CampoFixture _campo;

        public CampoJobTests(CampoFixture campo)
        {
            _campo = campo;
        }

        /// <summary>bruno on the scheduled operations screen.</summary>
        private OperacoesProgramadasFragment OperacoesDoOperador()
        {
            // Every call restarts the app on a new data copy before signing in.
            _campo.IniciaNoLogin();
            CampoFixture.Entra("bruno", "4321");
            // Waits until the grouped operations have loaded, since the filters and clicks that
            // follow depend on those groups.
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any(f => f.ViewModel.OperacoesProgramadasAgrupadas?.Count > 0));
            return Aplicativo.Fragmento<OperacoesProgramadasFragment>();
        }

        /// <summary>Opens a filter screen from its button and clicks the first item of its list.</summary>
        private static void Filtra(OperacoesProgramadasFragment operacoes, int botao, Action<Activity> escolhe)
        {
            // The current screen is remembered so the filter screen's opening and the return to
            // the operations screen can both be detected.
            var tela = AndroidHost.TopActivity;
            operacoes.View.FindViewById<Clans.Fab.FloatingActionButton>(botao).PerformClick();
            CampoFixture.Espera(() => AndroidHost.TopActivity != tela);
            // The caller decides which item of the filter screen to pick; picking it is expected
            // to close that screen.
            escolhe(AndroidHost.TopActivity);
            CampoFixture.Espera(() => AndroidHost.TopActivity == tela);
        }

        private static System.Collections.Generic.IEnumerable<string> Textos(Android.Views.View vista)
        {
            // Walks the whole view tree depth first and yields the text of every TextView it
            // meets, so tests can search a screen for a string without knowing which view holds
            // it.
            if (vista is TextView texto) yield return texto.Text;
            if (vista is Android.Views.ViewGroup grupo)
                for (int i = 0; i < grupo.ChildCount; i++)
                    foreach (var s in Textos(grupo.GetChildAt(i))) yield return s;
        }

        private static void PrimeiroTurno(Activity filtro)
        {
            // The turn filter shows a flat list, unlike the other filters' grouped lists, so it
            // needs its own picker.
            var lista = filtro.FindViewById<MvxListView>(Resource.Id.list);
            // The click waits until the list has items, because clicking position 0 of an empty
            // list selects nothing.
            CampoFixture.Espera(() => lista.ItemsSource?.Cast<object>().Any() == true);
            lista.PerformItemClick(0);
        }

        private static void PrimeiroDaLista(Activity filtro)
        {
            var lista = filtro.FindViewById<MvxExpandableListView>(Resource.Id.list);
            CampoFixture.Espera(() => lista.ItemsSource?.Cast<object>().Any() == true);
            // Child 0 of group 0 is the first item under the first heading.
            lista.PerformChildClick(0, 0);
        }

        [Fact]
        public void J6_FiltrosDeTalhaoEquipamentoETurnoEstreitamEAbremOStartStop()
        {
            var operacoes = OperacoesDoOperador();
            var vm = operacoes.ViewModel;
            // The groups are expected in alphabetical order of order name, so "OS Baldeio" comes
            // before "OS Corte".
            Assert.Equal(new[] { "OS Baldeio", "OS Corte" }, vm.OperacoesProgramadasAgrupadas.Select(g => g.Agrupador));

            Filtra(operacoes, Resource.Id.fab_filtro_talhao, PrimeiroDaLista);
            // The plot filter picks plot T1, which leaves scheduled operation 1001 as the only row
            // in the only group.
            Assert.Equal("T1", vm.FiltroTalhao.Codigo);
            Assert.Equal(1001, vm.OperacoesProgramadasAgrupadas.Single().Single().Codigo);
            Filtra(operacoes, Resource.Id.fab_filtro_equipamento, PrimeiroDaLista);
            Assert.Equal("Harvester 01", vm.FiltroEquipamento.Descricao);
            Filtra(operacoes, Resource.Id.fab_filtro_turnos, PrimeiroTurno);
            Assert.Equal("Turno Integral", vm.FiltroTurno.Descricao);

            // After the three filters the first row is operation 1001, and the start/stop screen
            // must take its equipment and turn from the filters that were chosen.
            operacoes.View.FindViewById<MvxExpandableListView>(Resource.Id.list).PerformChildClick(0, 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoStartStopActivity);
            var startStop = Aplicativo.ViewModel<ApontamentoStartStopViewModel>();
            Assert.Equal(1001, startStop.OperacaoProgramada.Codigo);
            Assert.Equal(1, startStop.Equipamento.CodigoAssocEquipFrenteOper);
            Assert.Equal(1, startStop.Turno.Codigo);
        }

        /// <summary>Presses a start/stop button and answers its hour meter dialog.</summary>
        private static void Horimetro(Activity tela, int botao, string leitura)
        {
            // Each start/stop button asks for an hour meter reading in a dialog before it acts, so
            // the dialog is awaited before it is filled.
            tela.FindViewById<ImageButton>(botao).PerformClick();
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<EditText>(Resource.Id.editNumeroInt) != null);
            var dialogo = AndroidHost.TopDialog;
            dialogo.FindViewById<EditText>(Resource.Id.editNumeroInt).Text = leitura;
            dialogo.FindViewById<Button>(Resource.Id.btnDialogOk).PerformClick();
        }

        /// <summary>
        /// On a supply edit screen (opened by abre): the first material of its dialog when escolheMaterial, the
        /// quantity, Save; the screen is left behind once saved.
        /// </summary>
        private static void EditaInsumo(Action abre, string quantidade, bool escolheMaterial = true)
        {
            // The screen on top before opening is remembered, so the helper can tell when the edit
            // screen opens and when saving brings the app back.
            var anterior = AndroidHost.TopActivity;
            abre();
            // The check for the quantity field makes sure the new screen is the supply editor and
            // not some other screen in between.
            CampoFixture.Espera(() => AndroidHost.TopActivity != anterior && AndroidHost.TopActivity.FindViewById(Resource.Id.edt_qtd_utilizada) != null);
            var edicao = AndroidHost.TopActivity;
            // The manual stop's supply checks its fields when saved, not when asked whether it can save.
            if (edicao is BoletimInsumoManualEditActivity manual)
                Assert.True(manual.ViewModel.SalvarCommand.CanExecute(null));
            if (escolheMaterial)
            {
                edicao.FindViewById<EditText>(Resource.Id.edt_material).PerformClick();
                // The material dialog's list is filled after it opens, so the click waits for the
                // row at position 0 to exist.
                var materiais = AndroidHost.TopDialog.FindViewById<MvxRecyclerView>(Resource.Id.list_dialog_selecao);
                CampoFixture.Espera(() => materiais.FindViewHolderForAdapterPosition(0) != null);
                materiais.PerformItemClick(0);
                Assert.Equal("Óleo diesel", edicao.FindViewById<EditText>(Resource.Id.edt_material).Text);
            }
            edicao.FindViewById<EditText>(Resource.Id.edt_qtd_utilizada).Text = quantidade;
            edicao.SelectOptionsItem(Resource.Id.menu_salvar);
            // A quantity of "0" must be refused with the less-than-zero message; the helper then
            // saves 20 instead. In J7, for example, the supply saved as 20 is then edited to 25,
            // which leaves one supply of 25.
            if (quantidade == "0")
            {
                Assert.Contains(Core.Resources.AppResource.mensagemQuantidadeMenorQueZero, AndroidHost.TopDialog.FindViewById<TextView>(Resource.Id.txtMensagem).Text);
                AndroidHost.TopDialog.Dismiss();
                edicao.FindViewById<EditText>(Resource.Id.edt_qtd_utilizada).Text = "20";
                edicao.SelectOptionsItem(Resource.Id.menu_salvar);
            }
            // Saving succeeded only once the screen that opened the editor is back on top.
            CampoFixture.Espera(() => AndroidHost.TopActivity == anterior);
        }

        private static void ClicaNaLinha(MvxRecyclerView lista, int posicao)
        {
            // RecyclerView rows are created lazily, so the helper waits for the row's view holder
            // before clicking it.
            CampoFixture.Espera(() => lista.FindViewHolderForAdapterPosition(posicao) != null);
            lista.PerformItemClick(posicao);
        }

        [Fact]
        public void J7_PlayPausaComMotivoEInsumosPlayStopGravaProducaoParadaEInsumos()
        {
            var operacoes = OperacoesDoOperador();
            // Only the equipment and turn filters are used here, so both orders stay listed and
            // the "OS Corte" group is located by name.
            Filtra(operacoes, Resource.Id.fab_filtro_equipamento, PrimeiroDaLista);
            Filtra(operacoes, Resource.Id.fab_filtro_turnos, PrimeiroTurno);
            var lista = operacoes.View.FindViewById<MvxExpandableListView>(Resource.Id.list);
            lista.PerformChildClick(lista.ItemsSource.Cast<AgrupamentoOperacoesProgramadas>().ToList().FindIndex(g => g.Agrupador == "OS Corte"), 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoStartStopActivity);
            var tela = AndroidHost.TopActivity;
            var vm = Aplicativo.ViewModel<ApontamentoStartStopViewModel>();

            // The sequence is play at 100, two production taps and pause at 110. It should give
            // one production record from 100 to 110 with 2 units, and the pause leads to the stop
            // list.
            Horimetro(tela, Resource.Id.buttonPlay, "100");
            tela.FindViewById<Button>(Resource.Id.btn_adicionar_producao).PerformClick();
            tela.FindViewById<Button>(Resource.Id.btn_adicionar_producao).PerformClick();
            Horimetro(tela, Resource.Id.buttonPause, "110");
            CampoFixture.Espera(() => AndroidHost.TopActivity is ListaParadasActivity);
            var paradas = Aplicativo.ViewModel<ListaParadaViewModel>().ListaParadasAgrupadas;
            var abastecimento = paradas.Single(g => g.Any(p => p.DescricaoParada == "Abastecimento"));
            // The click goes to the group that holds "Abastecimento" (stop code 10), whose first
            // child is that stop. The material dialog that follows takes its first material.
            AndroidHost.TopActivity.FindViewById<MvxExpandableListView>(Resource.Id.list).PerformChildClick(paradas.IndexOf(abastecimento), 0);
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<Droid.Views.Dialogs.ListaMaterialDialog>().Any());
            Aplicativo.Fragmento<Droid.Views.Dialogs.ListaMaterialDialog>().View.FindViewById<MvxListView>(Resource.Id.lvListaMaterial).PerformItemClick(0);
            // The operation is in a stop only once the start/stop screen is back on top with its
            // status set to the stop status.
            CampoFixture.Espera(() => AndroidHost.TopActivity == tela && vm.StatusAtual == ApontamentoStartStopViewModel.StatusParada);

            // The stop's supplies from the Insumos button: one added (a quantity of 0 refused), then edited.
            tela.FindViewById<Button>(Resource.Id.btn_insumos).PerformClick();
            CampoFixture.Espera(() => AndroidHost.TopActivity is InsumoStartStopActivity);
            var insumos = AndroidHost.TopActivity;
            // One supply is added (0 refused, 20 saved) and then edited to 25 from the first row
            // of the list, so the list ends with exactly one supply.
            EditaInsumo(() => insumos.FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo).PerformClick(), "0");
            var listaInsumos = insumos.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_insumos_start_stop_recycler);
            EditaInsumo(() => ClicaNaLinha(listaInsumos, 0), "25", escolheMaterial: false);
            Assert.Equal(25m, Assert.Single(Aplicativo.ViewModel<InsumoStartStopViewModel>().ListaBoletinsInsumo).QtdUtilizada);
            AndroidHost.Back();
            CampoFixture.Espera(() => AndroidHost.TopActivity == tela);

            // Play at 112 ends the stop, and stop at 120 closes a second production record from
            // 112 to 120 with no units.
            Horimetro(tela, Resource.Id.buttonPlay, "112");
            Horimetro(tela, Resource.Id.buttonStop, "120");
            CampoFixture.Espera(() => vm.StatusAtual == ApontamentoStartStopViewModel.StatusInativo);

            var boletins = new BoletimColheitaService().BuscaPorOperacaoProgramada(1001).OrderBy(b => b.Codigo).ToList();
            // The records in code order give the hour meter pairs (100, 110) and (112, 120). The
            // volume of the first is 2 units × tree volume 0.5 = 1.
            Assert.Equal(new decimal?[] { 100, 110, 112, 120 }, boletins.SelectMany(b => new[] { b.NumHorimetroIni, b.NumHorimetroFim }));
            Assert.Equal(new int?[] { 2, 0 }, boletins.Select(b => b.QtdProducao));
            Assert.Equal(1m, boletins[0].VlrVolumeApontado);
            var parada = Assert.Single(new BoletimParadaService().ListaPorCodigoBoletimColheita(boletins[0].Codigo.Value));
            Assert.Equal(10, parada.CodigoParada);
            // The stop runs from the pause reading of 110 to the resume reading of 112 and carries
            // the single supply of material 900 with quantity 25.
            Assert.Equal(new decimal?[] { 110, 112 }, new[] { parada.NumHorimetroIni, parada.NumHorimetroFim });
            var insumo = Assert.Single(new BoletimInsumoService().ListaBoletinsPorBoletimParada(parada.Codigo.Value));
            Assert.Equal((900, 25m), (insumo.CodigoMaterial.Value, insumo.QtdUtilizada.Value));

            // The stop opened again from the look-up: its supplies tab, where the stop tab screen adds one.
            AndroidHost.Back();
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<MenuFragment>().Any());
            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_consulta_boletins);
            // The look-up lists the stop record among the bulletins, so the wait is for the row
            // whose code matches the stop's own code.
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<ConsultaApontamentoStartStopFragment>().Any(f => f.ViewModel.ListaBoletinsColheita?.Any(b => b.Codigo == parada.Codigo) == true));
            var consulta = Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>();
            ClicaNaLinha(consulta.View.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_consulta_apontamento_start_stop_recycler), consulta.ViewModel.ListaBoletinsColheita.ToList().FindIndex(b => b.Codigo == parada.Codigo));
            CampoFixture.Espera(() => AndroidHost.TopActivity is ParadaStartStopTabActivity);
            var abaParada = AndroidHost.TopActivity;
            var abaInsumos = Aplicativo.Fragmento<ListaInsumosStartStopFragment>();
            Assert.Single(abaInsumos.ViewModel.BoletinsInsumo);
            // The stop's tab screen starts with the one saved supply, and a second one of 5 is
            // added there.
            EditaInsumo(() => abaParada.FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo).PerformClick(), "5");
            Assert.Equal(2, abaInsumos.ViewModel.BoletinsInsumo.Count);
            abaParada.SelectOptionsItem(Resource.Id.menu_salvar);
            // Saving on the tab screen closes it, and both supplies are then expected in the
            // database in the order 25, 5.
            CampoFixture.Espera(() => !AndroidHost.Activities.Contains(abaParada));
            Assert.Equal(new decimal?[] { 25, 5 }, new BoletimInsumoService().ListaBoletinsPorBoletimParada(parada.Codigo.Value).Select(i => i.QtdUtilizada));

            AndroidHost.Back();
            // Messages already received are counted first, so only what this upload sends is
            // checked.
            int antes = _campo.Hub.Recebidos().Length;
            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_upload_boletins);
            // The upload is finished once no bulletins are waiting to be sent; each supply sent is
            // expected as a CTL_IMPORT_INSUMO_COL element carrying its quantity.
            CampoFixture.Espera(() => new BoletimColheitaService().ContaBoletinsParaUpload() == 0);
            Assert.Equal(new[] { "25", "5" }, _campo.Hub.Recebidos().Skip(antes).Descendants("CTL_IMPORT_INSUMO_COL").Select(i => (string)i.Element("QTD_UTILIZADA")));
        }

        [Fact]
        public void J8_ApontamentoManualPedeOperadorGravaComParadaEInsumoEEnvia()
        {
            _campo.IniciaNoLogin();
            // The other user, employee 50, signs in here; the first operation on their screen
            // opens the manual entry screen instead of start/stop.
            CampoFixture.Entra("ana", "1234");
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any(f => f.ViewModel.OperacoesProgramadasAgrupadas?.Count == 2));
            var operacoes = Aplicativo.Fragmento<OperacoesProgramadasFragment>();
            operacoes.View.FindViewById<MvxExpandableListView>(Resource.Id.list).PerformChildClick(0, 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoManualTabActivity);
            var tela = AndroidHost.TopActivity;
            var edicao = Aplicativo.Fragmento<ApontamentoManualEditFragment>();
            // The quantity is typed only after the screen has filled in its equipment and end
            // time.
            CampoFixture.Espera(() => edicao.ViewModel.SelectedEquipamento != null && edicao.ViewModel.HoraFim != null);
            edicao.View.FindViewById<EditText>(Resource.Id.edt_qtd_producao).Text = "3";

            // Saving without an operator must show the select-operator message, and that message
            // is then confirmed.
            tela.SelectOptionsItem(Resource.Id.menu_salvar);
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<TextView>(Resource.Id.txtMensagem) != null);
            Assert.Contains(Core.Resources.AppResource.mensagemSelecioneOperador, AndroidHost.TopDialog.FindViewById<TextView>(Resource.Id.txtMensagem).Text);
            ((AlertDialog)AndroidHost.TopDialog).PressButton(DialogButtonType.Positive);

            edicao.View.FindViewById<EditText>(Resource.Id.text_caixa_combo_operador).PerformClick();
            var operadores = edicao.ViewModel.Operadores;
            // The position in the operator dialog is taken from the view model's list, so the
            // click lands on employee 51 whatever order the list has.
            var indice = operadores.IndexOf(operadores.Single(f => f.Nome == "Bruno"));
            var lista = AndroidHost.TopDialog.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            CampoFixture.Espera(() => lista.FindViewHolderForAdapterPosition(indice) != null);
            lista.PerformItemClick(indice);
            Assert.Equal("Bruno", edicao.ViewModel.SelectedOperador.Nome);

            // A stop from the stop list, with a supply added (a quantity of 0 refused) and edited; its times and hour meters.
            tela.FindViewById<FloatingActionButton>(Resource.Id.fab).PerformClick();
            CampoFixture.Espera(() => AndroidHost.TopActivity is ParadaInsumoActivity);
            var telaParada = AndroidHost.TopActivity;
            // The stop and supply tabs are separate fragments of the stop screen, reached through
            // their own view models.
            var aba = Aplicativo.Fragmento<BoletimParadaManualEditFragment>();
            var paradas = aba.ViewModel.ListaParadasAgrupadas;
            // Chosen through the stop search dialog, using the index of the group that holds
            // "Abastecimento"; it is called twice.
            void Abastecimento()
            {
                aba.View.FindViewById<EditText>(Resource.Id.edt_parada_select_pesquisa).PerformClick();
                AndroidHost.TopDialog.FindViewById<MvxExpandableListView>(Resource.Id.list_dialog_selecao_agrupada).PerformChildClick(paradas.IndexOf(paradas.Single(g => g.Any(p => p.DescricaoParada == "Abastecimento"))), 0);
            }
            Abastecimento();
            var abaInsumos = Aplicativo.Fragmento<BoletimInsumoManualFragment>();
            // Same pattern as J7: 0 is refused, 20 is saved, and the first row is then edited to
            // 6.
            EditaInsumo(() => telaParada.FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo).PerformClick(), "0");
            EditaInsumo(() => ClicaNaLinha(abaInsumos.View.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_insumos_start_stop_recycler), 0), "6", escolheMaterial: false);
            // The same stop chosen again keeps its supply.
            Abastecimento();
            // Choosing the same stop a second time keeps its existing supply of 6 rather than
            // clearing it.
            Assert.Equal(6m, Assert.Single(abaInsumos.ViewModel.BoletinsInsumo).QtdUtilizada);
            // A start time of "9" is refused with the valid-start-time message before the full
            // times are entered.
            aba.View.FindViewById<EditText>(Resource.Id.edt_hora_inicio).Text = "9";
            telaParada.SelectOptionsItem(Resource.Id.menu_salvar);
            Assert.Equal(Core.Resources.AppResource.mensagemInformeHoraInicioValido, AndroidHost.TopDialog.FindViewById<TextView>(Resource.Id.txtMensagem).Text);
            ((AlertDialog)AndroidHost.TopDialog).PressButton(DialogButtonType.Positive);
            aba.View.FindViewById<EditText>(Resource.Id.edt_hora_inicio).Text = "09:00";
            aba.View.FindViewById<EditText>(Resource.Id.edt_hora_fim).Text = "09:45";
            // The hour meters are set on the view model directly instead of through views.
            aba.ViewModel.HorimetroInicio = 100;
            aba.ViewModel.HorimetroFim = 101;
            telaParada.SelectOptionsItem(Resource.Id.menu_salvar);
            CampoFixture.Espera(() => AndroidHost.TopActivity == tela);
            // The saved stop lives in the static BoletimApontamento of the manual screen until the
            // entry itself is saved. Its times 09:00 to 09:45 give a 45-minute gap, recorded as
            // 0.75 hours.
            var paradaNaTela = Assert.Single(ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada);
            Assert.Equal(new TimeSpan(0, 45, 0), paradaNaTela.DataHoraFimOperacao - paradaNaTela.DataHoraIniOperacao);
            Assert.Equal(0.75m, paradaNaTela.QtdDuracao);
            Assert.Equal(new decimal?[] { 100, 101 }, new[] { paradaNaTela.NumHorimetroIni, paradaNaTela.NumHorimetroFim });

            tela.SelectOptionsItem(Resource.Id.menu_salvar);
            CampoFixture.Espera(() => !AndroidHost.Activities.Contains(tela));

            // Operation 1002 may have stop records as well, so only the record that is not a stop
            // is picked.
            var boletim = Assert.Single(new BoletimColheitaService().BuscaPorOperacaoProgramada(1002), b => !new BoletimColheitaService().IsBoletimParada(b));
            // The operator is the employee chosen in the dialog (51), while the signed-in user
            // (50) is recorded as the typist.
            Assert.Equal(51, boletim.CodigoFuncionarioOperador);
            Assert.Equal(50, boletim.CodigoFuncionarioDigitador);
            Assert.Equal(3, boletim.QtdProducao);
            Assert.Equal(90m, boletim.VlrVolumeApontado);
            Assert.Equal("L", boletim.TipBoletim);
            var parada = Assert.Single(new BoletimParadaService().ListaPorCodigoBoletimColheita(boletim.Codigo.Value));
            Assert.Equal(10, parada.CodigoParada);
            var insumo = Assert.Single(new BoletimInsumoService().ListaBoletinsPorBoletimParada(parada.Codigo.Value));
            Assert.Equal((900, 6m), (insumo.CodigoMaterial.Value, insumo.QtdUtilizada.Value));

            int antes = _campo.Hub.Recebidos().Length;
            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_upload_boletins);
            CampoFixture.Espera(() => new BoletimColheitaService().ContaBoletinsParaUpload() == 0);
            // The manual entry's upload must send exactly one supply element, with quantity 6.
            Assert.Equal("6", (string)_campo.Hub.Recebidos().Skip(antes).Descendants("CTL_IMPORT_INSUMO_COL").Single().Element("QTD_UTILIZADA"));
        }

        [Fact]
        public void J9_ConsultaStartStopMostraDuracoesDescontandoParadasEEditaOProduto()
        {
            OperacoesDoOperador();
            // Product 4 is written straight into the copied database file, giving the product
            // dialog a second choice for operation 1001.
            using (var banco = new SQLiteConnection(ControleArquivoBanco.Instance.Path))
                banco.Insert(new ProdutoEntity { Codigo = 4, CodigoOperacaoProgCol = 1001, Descricao = "Tora longa" });
            // The production record runs from 8:00 to 10:00 with product 1 and 4 units.
            var producao = new BoletimColheita { CodigoOperacaoProgramadaCol = 1001, CodigoFrenteOperacao = 5, CodigoTurno = 1, CodigoFuncionarioDigitador = 51,
                CodigoFuncionarioOperador = 51, CodigoAssocEquipamento = 1, DataOperacao = DateTime.Today,
                DataHoraIniOperacao = DateTime.Today.AddHours(8), DataHoraFimOperacao = DateTime.Today.AddHours(10), QtdProducao = 4, CodigoProduto = 1 };
            new BoletimColheitaService().Salvar(producao);
            // The stop record uses stop 2 and runs from 8:30 to 9:15. It takes its link to the
            // production record from the record just saved, so it must be saved after it.
            new BoletimParadaService().Salvar(new BoletimParada(producao) { ObjParada = new ParadaService().BuscaPorCodigo(2), DataHoraIniOperacao = DateTime.Today.AddHours(8.5), DataHoraFimOperacao = DateTime.Today.AddHours(9.25) });

            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_consulta_boletins);
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<ConsultaApontamentoStartStopFragment>().Any(f => f.ViewModel.ListaBoletinsColheita?.Count == 2));
            var lista = Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().View.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.mvxrv_consulta_apontamento_start_stop_recycler);
            CampoFixture.Espera(() => lista.FindViewHolderForAdapterPosition(1) != null);
            string Linha(int posicao, int id) => lista.FindViewHolderForAdapterPosition(posicao).ItemView.FindViewById<TextView>(id).Text;

            // The production row shows its 2 hours less the 45-minute stop, 01:15, and the stop
            // row shows 00:45 with its stop description.
            Assert.Equal("01:15", Linha(0, Resource.Id.tv_adapter_duracao_total));
            Assert.Equal("00:45", Linha(1, Resource.Id.tv_adapter_duracao_total));
            Assert.Equal("Manutenção", Linha(1, Resource.Id.tv_adapter_info_parada));
            Assert.Contains("01:15", Textos(Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().View));

            lista.PerformItemClick(0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoStartStopEditActivity);
            var edicao = AndroidHost.TopActivity;
            var produto = edicao.FindViewById<EditText>(Resource.Id.autoProduto);
            // The edit screen first shows product 1's description; "Tora longa" is then found by
            // position in the dialog's item source.
            Assert.Equal("Tora curta", produto.Text);
            produto.PerformClick();
            var produtos = AndroidHost.TopDialog.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.recyclerView);
            CampoFixture.Espera(() => produtos.FindViewHolderForAdapterPosition(1) != null);
            produtos.PerformItemClick(produtos.ItemsSource.Cast<Produto>().ToList().FindIndex(p => p.Descricao == "Tora longa"));
            Assert.Equal("Tora longa", produto.Text);
            Assert.Equal("4", edicao.FindViewById<EditText>(Resource.Id.edt_qtd_producao).Text);
            edicao.FindViewById<EditText>(Resource.Id.edt_qtd_producao).Text = "5";
            edicao.SelectOptionsItem(Resource.Id.menu_salvar);

            CampoFixture.Espera(() => !AndroidHost.Activities.Contains(edicao));
            // The wait is for the look-up list to show the record with product 4, so the database
            // check afterwards reads the saved edit.
            CampoFixture.Espera(() => Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().ViewModel.ListaBoletinsColheita.Any(b => b.Codigo == producao.Codigo && b.CodigoProduto == 4));
            var gravada = new BoletimColheitaService().BuscaPorCodigo(producao.Codigo);
            // The saved record must hold the new product 4 and the edited quantity 5.
            Assert.Equal((4, 5), (gravada.CodigoProduto.Value, gravada.QtdProducao.Value));
        }

        [Fact]
        public void J13_SairVoltaAoLoginSemUsuarioNaSessao()
        {
            OperacoesDoOperador();
            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_logout);
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<Button>(Resource.Id.btnSim) != null);
            // The logout confirmation dialog is answered yes.
            AndroidHost.TopDialog.FindViewById<Button>(Resource.Id.btnSim).PerformClick();

            CampoFixture.Espera(() => AndroidHost.TopActivity is BaseLoginActivity);
            // Logging out must leave no user in the session and no MainActivity in the activity
            // stack.
            Assert.Null(SessaoUsuario<Usuario>.Usuario);
            Assert.DoesNotContain(AndroidHost.Activities, a => a is MainActivity);
        }

        [Fact]
        public void J14_IdiomaDoAparelhoNoInicioENaMudancaChegaAosConversoresDeData()
        {
            // The culture is a process-wide setting, so it is restored in finally to keep later
            // tests from running under pt-BR or en-US.
            var cultura = CultureInfo.CurrentCulture;
            try
            {
                // A start on a pt-BR device shows the day first; a change to en-US, the month first.
                CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
                OperacoesDoOperador();
                ConsultaMostraAData("dd/MM/yyyy");
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                // The locale-changed broadcast is what tells the running app to pick up the new
                // culture; the date format must then follow it without a restart.
                AndroidHost.SendBroadcast(new Intent(Intent.ActionLocaleChanged));
                ConsultaMostraAData("MM/dd/yyyy");
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
            }

            void ConsultaMostraAData(string formato)
            {
                Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_consulta_boletins);
                CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<ConsultaApontamentoStartStopFragment>().Any());
                // Today's date is formatted with the invariant culture so its separators are
                // always '/'; only the day and month order then tells the two cultures apart.
                Assert.Contains(DateTime.Today.ToString(formato, CultureInfo.InvariantCulture), Textos(Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().View));
                // Going back leaves the look-up screen, so the next check opens it again from the
                // menu.
                AndroidHost.Back();
            }
        }
    }
}

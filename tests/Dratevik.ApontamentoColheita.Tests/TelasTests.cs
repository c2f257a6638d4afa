/*
 * Drives the Android app through its screens in xUnit tests and checks what the screens add on top
 * of their view models, all on one fixture shared by the class. Every test first signs in through
 * OperacoesDe and waits for the operations list to load. Screens open asynchronously, so the
 * helpers Filtra and Horimetro click a button and then wait on AndroidHost for the next activity
 * or dialog before going on. Tests that write records do so through the services or by saving on a
 * screen. They then read the result back through the services or through the fixture's hub.
 */
using System;
using System.Linq;
using Android.App;
using Android.Support.Design.Widget;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Dialogs;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using Xunit;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// What the host screens add to their view models: the main screen's search, the stop reason
    /// that asks for a material, and the start/stop stop's change of reason. On CampoFixture's data.
    /// </summary>
    public class TelasTests : IClassFixture<CampoFixture>
    {
        /// <summary>
        /// One instance is shared by every test in the class through IClassFixture; it supplies the
        /// login restart and the hub whose received messages the resend test counts.
        /// </summary>
        private readonly CampoFixture _campo;

        public TelasTests(CampoFixture campo)
        {
            _campo = campo;
        }

        /// <summary>
        /// Goes back to login, signs in and blocks until the operations fragment has at least one
        /// group. The null-conditional lets the wait keep polling while the grouped list is still
        /// null.
        /// </summary>
        private void OperacoesDe(string usuario, string senha)
        {
            _campo.IniciaNoLogin();
            CampoFixture.Entra(usuario, senha);
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<OperacoesProgramadasFragment>().Any(f => f.ViewModel.OperacoesProgramadasAgrupadas?.Count > 0));
        }

        [Fact]
        public void Pesquisa_NoMenuDaTelaPrincipalEstreitaAsOperacoes()
        {
            OperacoesDe("bruno", "4321");
            var vm = Aplicativo.Fragmento<OperacoesProgramadasFragment>().ViewModel;
            // The search box is the action view of the activity's options menu item; the download
            // item on the same menu is expected to be hidden on this screen.
            var busca = (SearchView)AndroidHost.TopActivity.OptionsMenu.FindItem(Resource.Id.menu_pesquisa).ActionView;
            Assert.False(AndroidHost.TopActivity.OptionsMenu.FindItem(Resource.Id.menu_download).IsVisible);

            // Only setting Query, without submitting, is expected to push the text into
            // FiltroPesquisa and narrow the groups to the single "OS Corte" group.
            busca.Query = "Corte";

            Assert.Equal("Corte", vm.FiltroPesquisa);
            Assert.Equal("OS Corte", Assert.Single(vm.OperacoesProgramadasAgrupadas).Agrupador);
        }

        /// <summary>Opens a filter screen from its button and lets escolhe pick in it.</summary>
        private static void Filtra(int botao, System.Action<Activity> escolhe)
        {
            // Kept so the helper can tell when the filter screen has opened (another activity on
            // top) and when it has closed (this one on top again). escolhe must make the filter
            // screen close, or the last wait never ends.
            var tela = AndroidHost.TopActivity;
            Aplicativo.Fragmento<OperacoesProgramadasFragment>().View.FindViewById<Clans.Fab.FloatingActionButton>(botao).PerformClick();
            // Also waits for the new screen's ViewModel, so escolhe does not reach its lists
            // before they are bound.
            CampoFixture.Espera(() => AndroidHost.TopActivity != tela && ((MvvmCross.Core.Views.IMvxView)AndroidHost.TopActivity).ViewModel != null);
            escolhe(AndroidHost.TopActivity);
            CampoFixture.Espera(() => AndroidHost.TopActivity == tela);
        }

        private static void Horimetro(int botao, string leitura)
        {
            AndroidHost.TopActivity.FindViewById<ImageButton>(botao).PerformClick();
            // Waits for the numeric dialog the button opens; the reading is typed as text, for
            // example "100", and confirmed with OK.
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<EditText>(Resource.Id.editNumeroInt) != null);
            AndroidHost.TopDialog.FindViewById<EditText>(Resource.Id.editNumeroInt).Text = leitura;
            AndroidHost.TopDialog.FindViewById<Button>(Resource.Id.btnDialogOk).PerformClick();
        }

        [Fact]
        public void ListaParadas_ParadaComMaterialSemMaterialEscolhidoNaoIniciaParada()
        {
            OperacoesDe("bruno", "4321");
            Filtra(Resource.Id.fab_filtro_equipamento, filtro =>
            {
                var equipamentos = filtro.FindViewById<MvxExpandableListView>(Resource.Id.list);
                // Waits for the equipment list to fill, then picks the first child of the first
                // group; the turn filter below does the same with the first row.
                CampoFixture.Espera(() => equipamentos.ItemsSource?.Cast<object>().Any() == true);
                equipamentos.PerformChildClick(0, 0);
            });
            Filtra(Resource.Id.fab_filtro_turnos, filtro =>
            {
                var turnos = filtro.FindViewById<MvxListView>(Resource.Id.list);
                CampoFixture.Espera(() => turnos.ItemsSource?.Cast<object>().Any() == true);
                turnos.PerformItemClick(0);
            });
            var lista = Aplicativo.Fragmento<OperacoesProgramadasFragment>().View.FindViewById<MvxExpandableListView>(Resource.Id.list);
            // FindIndex finds the position of the "OS Corte" group among the groups left after
            // both filters, and child 0 is that group's first operation.
            lista.PerformChildClick(lista.ItemsSource.Cast<AgrupamentoOperacoesProgramadas>().ToList().FindIndex(g => g.Agrupador == "OS Corte"), 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoStartStopActivity);
            var startStop = AndroidHost.TopActivity;
            var vm = Aplicativo.ViewModel<ApontamentoStartStopViewModel>();
            // Starts production at reading 100 and adds production; the pause at 110 then opens
            // the list of stop reasons.
            Horimetro(Resource.Id.buttonPlay, "100");
            startStop.FindViewById<Button>(Resource.Id.btn_adicionar_producao).PerformClick();
            // Leaving the material unchosen and the list by Back starts no stop (J7 chooses it).
            Horimetro(Resource.Id.buttonPause, "110");
            CampoFixture.Espera(() => AndroidHost.TopActivity is ListaParadasActivity);
            var paradas = Aplicativo.ViewModel<ListaParadaViewModel>().ListaParadasAgrupadas.ToList();
            // Clicks the first child of the group that holds "Abastecimento". The list activity
            // stays on top and one ListaMaterialDialog appears, so this reason asks for a material
            // before a stop can start.
            AndroidHost.TopActivity.FindViewById<MvxExpandableListView>(Resource.Id.list).PerformChildClick(paradas.FindIndex(g => g.Any(p => p.DescricaoParada == "Abastecimento")), 0);
            Assert.IsType<ListaParadasActivity>(AndroidHost.TopActivity);
            Assert.Single(AndroidHost.VisibleFragments.OfType<ListaMaterialDialog>());
            // The first Back closes the material dialog and the second leaves the stop list;
            // StatusAtual still being StatusProducao shows that no stop began.
            AndroidHost.Back();
            AndroidHost.Back();
            CampoFixture.Espera(() => AndroidHost.TopActivity == startStop);
            Assert.Equal(ApontamentoStartStopViewModel.StatusProducao, vm.StatusAtual);
        }

        [Fact]
        public void ParadaStartStop_TrocaDeMotivoComInsumosGanhaAAbaEGrava()
        {
            OperacoesDe("bruno", "4321");
            // A production record for operation 1001 from 8:00 to 10:00 with 4 units, then a stop
            // with reason code 2 from 8:30 (8.5 hours) to 9:00 inside it, so the look-up should
            // list two records.
            var producao = new BoletimColheita { CodigoOperacaoProgramadaCol = 1001, CodigoFrenteOperacao = 5, CodigoTurno = 1, CodigoFuncionarioDigitador = 51,
                CodigoFuncionarioOperador = 51, CodigoAssocEquipamento = 1, DataOperacao = DateTime.Today,
                DataHoraIniOperacao = DateTime.Today.AddHours(8), DataHoraFimOperacao = DateTime.Today.AddHours(10), QtdProducao = 4 };
            new BoletimColheitaService().Salvar(producao);
            var parada = new BoletimParada(producao) { ObjParada = new ParadaService().BuscaPorCodigo(2), DataHoraIniOperacao = DateTime.Today.AddHours(8.5), DataHoraFimOperacao = DateTime.Today.AddHours(9) };
            new BoletimParadaService().Salvar(parada);
            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_consulta_boletins);
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<ConsultaApontamentoStartStopFragment>().Any(f => f.ViewModel.ListaBoletinsColheita?.Count == 2));
            var lista = Aplicativo.Fragmento<ConsultaApontamentoStartStopFragment>().View.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_consulta_apontamento_start_stop_recycler);
            // Waits until the holder at adapter position 1, the second record, is bound, since
            // clicking before that would find no view.
            CampoFixture.Espera(() => lista.FindViewHolderForAdapterPosition(1) != null);

            lista.PerformItemClick(1);

            CampoFixture.Espera(() => AndroidHost.TopActivity is ParadaStartStopTabActivity);
            var tela = AndroidHost.TopActivity;
            var aba = Aplicativo.Fragmento<ParadaStartStopEditFragment>();
            // With the stored reason there is no inputs tab; choosing "Abastecimento" through the
            // command is expected to add ListaInsumosStartStopFragment.
            Assert.Empty(AndroidHost.VisibleFragments.OfType<ListaInsumosStartStopFragment>());
            aba.ViewModel.ParadaClickCommand.Execute(aba.ViewModel.ListaParadasAgrupadas.SelectMany(g => g).Single(p => p.DescricaoParada == "Abastecimento"));
            Assert.Single(AndroidHost.VisibleFragments.OfType<ListaInsumosStartStopFragment>());

            // Saving closes the tab screen; the stored stop is then expected to carry reason code
            // 10 instead of 2.
            tela.SelectOptionsItem(Resource.Id.menu_salvar);

            CampoFixture.Espera(() => !AndroidHost.Activities.Contains(tela));
            Assert.Equal(10, new BoletimParadaService().ListaPorCodigoBoletimColheita(producao.Codigo.Value).Single().CodigoParada);
        }

        /// <summary>ana saves a manual record of operation 1002 and opens it again from the look-up; returns its code.</summary>
        private int? GravaEReabreApontamentoManual(bool enviado = false)
        {
            // Ana's first group's first child is opened as a new manual record; the later lookup
            // by 1002 expects that to be operation 1002.
            OperacoesDe("ana", "1234");
            Aplicativo.Fragmento<OperacoesProgramadasFragment>().View.FindViewById<MvxExpandableListView>(Resource.Id.list).PerformChildClick(0, 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoManualTabActivity);
            var novo = AndroidHost.TopActivity;
            var edicao = Aplicativo.Fragmento<ApontamentoManualEditFragment>();
            CampoFixture.Espera(() => edicao.ViewModel.SelectedEquipamento != null);
            // On a record not yet saved the delete item is hidden.
            Assert.False(novo.OptionsMenu.FindItem(Resource.Id.menu_excluir).IsVisible);
            edicao.View.FindViewById<EditText>(Resource.Id.edt_qtd_producao).Text = "3";
            edicao.ViewModel.OperadorClickCommand.Execute(edicao.ViewModel.Operadores.Single(f => f.Nome == "Bruno"));
            novo.SelectOptionsItem(Resource.Id.menu_salvar);
            CampoFixture.Espera(() => !AndroidHost.Activities.Contains(novo));
            // Single fails if saving produced no record or more than one for operation 1002.
            var boletim = new BoletimColheitaService().BuscaPorOperacaoProgramada(1002).Single();
            // Marks the record as sent and saves it before reopening, so the screen opens in its
            // sent state.
            if (enviado)
            {
                boletim.FoiEnviadoParaOServidor = true;
                new BoletimColheitaService().Salvar(boletim);
            }

            Aplicativo.Fragmento<MenuFragment>().View.FindViewById<NavigationView>(Resource.Id.nav_view).SelectItem(Resource.Id.nav_consulta_boletins);
            // Waits for exactly one group in the look-up, the record just saved, before opening
            // its first child.
            CampoFixture.Espera(() => AndroidHost.VisibleFragments.OfType<ConsultaApontamentoManualFragment>().Any(f => f.ViewModel.ListaBoletinsAgrupados?.Count == 1));
            Aplicativo.Fragmento<ConsultaApontamentoManualFragment>().View.FindViewById<MvxExpandableListView>(Resource.Id.mvxelv_consulta_manual_layout).PerformChildClick(0, 0);
            CampoFixture.Espera(() => AndroidHost.TopActivity is ApontamentoManualTabActivity);
            return boletim.Codigo;
        }

        [Fact]
        public void ApontamentoManual_ExcluirSoNoGravadoEDepoisDeConfirmar()
        {
            var codigo = GravaEReabreApontamentoManual();
            var gravado = AndroidHost.TopActivity;
            // Saved but not sent: delete is shown and resend is hidden.
            Assert.True(gravado.OptionsMenu.FindItem(Resource.Id.menu_excluir).IsVisible);
            Assert.False(gravado.OptionsMenu.FindItem(Resource.Id.menu_reenviar).IsVisible);

            gravado.SelectOptionsItem(Resource.Id.menu_excluir);
            // Choosing delete only asks for confirmation; the record is still stored until btnSim
            // is clicked.
            Assert.NotNull(new BoletimColheitaService().BuscaPorCodigo(codigo));
            AndroidHost.TopDialog.FindViewById<Button>(Resource.Id.btnSim).PerformClick();

            CampoFixture.Espera(() => !AndroidHost.Activities.Contains(gravado));
            Assert.Empty(new BoletimColheitaService().BuscaPorOperacaoProgramada(1002));
        }

        [Fact]
        public void ApontamentoManual_ReenviarMandaDeNovoAoHub_SemHubAvisaEFechaOCarregamento()
        {
            GravaEReabreApontamentoManual(enviado: true);
            var enviado = AndroidHost.TopActivity;
            Assert.False(enviado.OptionsMenu.FindItem(Resource.Id.menu_salvar).IsVisible);
            // Counts the hub's messages before resending, so the wait below looks for exactly one
            // more.
            int antes = _campo.Hub.Recebidos().Length;

            enviado.SelectOptionsItem(Resource.Id.menu_reenviar);
            CampoFixture.Espera(() => _campo.Hub.Recebidos().Length == antes + 1);
            // The resent message carries QTD_PRODUCAO "3", the quantity typed in
            // GravaEReabreApontamentoManual.
            Assert.Equal("3", (string)_campo.Hub.Recebidos().Last().Element("QTD_PRODUCAO"));
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<TextView>(Resource.Id.txtMensagem)?.Text == AppResource.mensagemApontamentoEnviado);
            AndroidHost.TopDialog.Dismiss();

            // Stores a hub address that the test expects to refuse the connection, so the next
            // resend reads it and fails.
            var armazenamento = Mvx.Resolve<IArmazenamentoConfiguracao>();
            var configuracao = armazenamento.GetConfiguracao();
            configuracao.UrlHub = "http://127.0.0.1:1";
            armazenamento.SalvaConfiguracao(configuracao);
            enviado.SelectOptionsItem(Resource.Id.menu_reenviar);
            CampoFixture.Espera(() => AndroidHost.TopDialog?.FindViewById<TextView>(Resource.Id.txtMensagem)?.Text == AppResource.mensagemFalhaConexaoServidor);
            // After the failure message, the progress dialog of the resend must be closed as well.
            CampoFixture.Espera(() => !AndroidHost.ShowingDialogs.Any(d => d is ProgressDialog));
        }
    }
}

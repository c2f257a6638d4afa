/*
 * Checks the harvest app's field rules against the seeded database of RegrasCampoBase, one class
 * per journey. The journeys are choosing a scheduled operation, the start/stop log, the manual log
 * and the log look-ups. Tests build view models and services directly and run their commands and
 * setters. They then read back what was saved in SQLite, what the recording dialog showed and what
 * the presenter was asked to open. xUnit makes a new class instance per test, so each test gets
 * its own database and container. Expected volumes are quantity times Trator's capacity 2.5.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.ViewModels.ParametrosNavegacao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>J6: grouping, filters and the choice of an operation.</summary>
    public class RegrasOperacoesProgramadasTests : RegrasCampoBase
    {
        private static string[] Grupos(System.Collections.Generic.IEnumerable<AgrupamentoOperacoesProgramadas> grupos)
        {
            // Renders each group as "OS:codes", e.g. "OS-A:1000", so group order and members are
            // compared together.
            return grupos.Select(g => g.Agrupador + ":" + string.Join(",", g.Select(o => o.Codigo))).ToArray();
        }

        [Fact]
        public void Agrupamento_OperadorVeSoMecanizadasDaSuaUnidade_LiderVeTambemAsManuais()
        {
            var vm = new OperacoesProgramadasViewModel();
            // PreenchePagina returns a task; Wait blocks until the grouped list is filled.
            vm.PreenchePagina().Wait();
            // The operator sees only the mechanized operations of unit 50: 1002 is manual and 1003
            // is in unit 60.
            Assert.Equal(new[] { "OS-A:1000", "OS-B:1001" }, Grupos(vm.OperacoesProgramadasAgrupadas));

            // Swapping the session user and filling again is enough to get the leader's view.
            SessaoUsuario<Usuario>.Usuario = Lider;
            vm.PreenchePagina().Wait();
            // The leader also gets manual 1002, but still not 1003 from unit 60.
            Assert.Equal(new[] { "OS-A:1000", "OS-B:1001", "OS-C:1002" }, Grupos(vm.OperacoesProgramadasAgrupadas));
        }

        [Fact]
        public void Filtros_TalhaoEPesquisaEstreitam_EquipamentoSegueAFamiliaQuandoOParametroE2()
        {
            // Parameter value 2 makes the equipment filter go by family, and the association gives
            // operation 1001 family 4, Caminhão's family.
            InsereLinhas(new SisParametroEntity { Codigo = 1, Descricao = "COL.APONT.FILTRO_EQUIPAMENTO", Valor = "2" },
                         new AssocFamiliaEquipOpeProgEntity { Codigo = 1, CodigoOperacaoProgramadaCol = 1001, CodigoFamiliaEquipamento = 4 });
            var vm = new OperacoesProgramadasViewModel();
            vm.PreenchePagina().Wait();

            // Talhão P1/T1 matches Corte and manual 1002, which the operator does not see anyway.
            vm.FiltroTalhao = new Talhao { Regiao = "R1", Projeto = "P1", Codigo = "T1" };
            Assert.Equal(new[] { "OS-A:1000" }, Grupos(vm.OperacoesProgramadasAgrupadas));
            vm.RemoveFiltroTalhaoCommand.Execute(null);
            // The search is upper case and still matches "Baldeio".
            vm.FiltroPesquisa = "BALD";
            Assert.Equal(new[] { "OS-B:1001" }, Grupos(vm.OperacoesProgramadasAgrupadas));
            // A date matches DataPrevista, shared by both visible operations.
            vm.FiltroPesquisa = "05/03/2026";
            Assert.Equal(2, vm.OperacoesProgramadasAgrupadas.Count);
            // Without a new search the change shows in the grouped list, so the filter reads the
            // objects' current dates.
            vm.OperacoesProgramadasAgrupadas[0][0].DataPrevista = null;
            Assert.Equal(new[] { "OS-B:1001" }, Grupos(vm.OperacoesProgramadasAgrupadas));
            // A null search clears the text filter, so the equipment checks below start from every
            // visible operation.
            vm.FiltroPesquisa = null;

            // Caminhão is family 4, tied to 1001 only.
            vm.FiltroEquipamento = Caminhao;
            Assert.Equal(new[] { "OS-B:1001" }, Grupos(vm.OperacoesProgramadasAgrupadas));
            vm.FiltroEquipamento = Trator;
            // Trator's family 3 has no association, so nothing is left.
            Assert.Empty(vm.OperacoesProgramadasAgrupadas);
            // Both filters combine: T9 is Baldeio's talhão but P9 is not its project, so even the
            // matching equipment shows nothing.
            vm.FiltroTalhao = new Talhao { Regiao = "R1", Projeto = "P9", Codigo = "T9" };
            vm.FiltroEquipamento = Caminhao;
            Assert.Empty(vm.OperacoesProgramadasAgrupadas);
        }

        [Fact]
        public void EscolhaDaOperacao_OperadorPrecisaDeEquipamentoETurno_LiderAbreOManualSeNaoConcluida()
        {
            var vm = new OperacoesProgramadasViewModel();
            // The first click has neither equipment nor shift and gives only the equipment
            // message; the second, with equipment, asks for the shift.
            vm.TalhaoClickCommand.Execute(Corte);
            vm.FiltroEquipamento = Trator;
            vm.TalhaoClickCommand.Execute(Corte);
            Assert.Equal(new[] { AppResource.mensagemSelecioneUmEquipamento, AppResource.mensagemSelecioneUmTurno }, Dialogos.Mensagens);
            // Nothing opens while either choice is missing.
            Assert.Empty(Telas.Pedidos);

            vm.FiltroTurno = TurnoDiaTodo;
            vm.TalhaoClickCommand.Execute(Corte);
            // With both chosen, exactly one request opens the start/stop screen.
            var pedido = Assert.Single(Telas.Pedidos);
            Assert.Equal(typeof(ApontamentoStartStopViewModel), pedido.ViewModelType);
            // The operation travels as JSON in the OperacaoProgramadaJson parameter and comes back
            // with code 1000.
            Assert.Equal(1000, Mvx.Resolve<MvvmCross.Platform.Platform.IMvxJsonConverter>().DeserializeObject<OperacaoProgramada>(pedido.ParameterValues["OperacaoProgramadaJson"]).Codigo);

            SessaoUsuario<Usuario>.Usuario = Lider;
            // A leader picking a finished operation gets the finished message instead of a screen.
            Corte.FlagCtoOperacao = "S";
            vm.TalhaoClickCommand.Execute(Corte);
            Assert.Equal(AppResource.mensagemOperacaoConcluida, Dialogos.Mensagens.Last());
            // A padded " N " still counts as not finished, and the leader is sent to the manual
            // log tab.
            Corte.FlagCtoOperacao = " N ";
            vm.TalhaoClickCommand.Execute(Corte);
            Assert.Equal(typeof(ApontamentoManualTabViewModel), Telas.Pedidos.Last().ViewModelType);
        }

        [Fact]
        public void FiltroEquipamento_FamiliasDaPrimeiraFrenteSoComEquipamentoVigente_EPesquisa()
        {
            var vm = new FiltroEquipamentoViewModel { Carregamento = new Carregamento() };
            // Building the view model already lists both seeded fronts.
            Assert.Equal(new[] { 10, 11 }, vm.FiltrosFrente.Select(f => f.Codigo).OrderBy(c => c));
            vm.FiltroFrenteSelecionado = vm.FiltrosFrente.Single(f => f.Codigo == 10);
            // Filling after choosing front 10 groups its current equipment by family description.
            vm.PreenchePagina().Wait();

            // Trator 8 ended yesterday and is left out, so each family keeps one machine.
            Assert.Equal(new[] { "Caminhão:Caminhão 6", "Trator:Trator 5" },
                vm.EquipamentosAgrupados.Select(g => g.Agrupador + ":" + string.Join(",", g.Select(e => e.Descricao))).OrderBy(s => s));
            // A lower-case partial search matches "Caminhão" and keeps only its family.
            vm.FiltroPesquisa = "cami";
            Assert.Equal("Caminhão", Assert.Single(vm.EquipamentosAgrupados).Agrupador);
        }

        [Fact]
        public void FiltroTalhao_AgrupaPorRegiaoOuProjeto_EPesquisaPeloLocal()
        {
            var carregamento = new Carregamento();
            var vm = new FiltroTalhaoViewModel { Carregamento = carregamento };
            vm.PreenchePagina().Wait();
            // The default grouping is by region, giving one R1 group.
            var regiao = Assert.Single(vm.TalhoesAgrupados);
            // The visible operations give two locals, written "region - project - talhão".
            Assert.Equal(new[] { "R1 - P1 - T1", "R1 - P2 - T9" }, regiao.Select(t => t.Local).OrderBy(s => s));

            // Changing the grouping refills through the loading object; Aguarda(2) waits for this
            // second Finaliza, the first coming from PreenchePagina above.
            vm.FiltroAgrupamentoClickCommand.Execute(AgrupamentoTalhaoType.Projeto);
            carregamento.Aguarda(2);
            Assert.Equal(2, vm.TalhoesAgrupados.Count);
            // The lower-case search "p2" finds project P2.
            vm.FiltroPesquisa = "p2";
            Assert.Equal("P2", Assert.Single(vm.TalhoesAgrupados).Agrupador);
        }
    }

    /// <summary>J7: start/stop log states, hour meter, production, stops and supplies.</summary>
    public class RegrasStartStopTests : RegrasCampoBase
    {
        private ApontamentoStartStopViewModel NovaTela()
        {
            // The three timer actions are empty, so the view model can start and stop its timers
            // with no Android view.
            var vm = new ApontamentoStartStopViewModel
            {
                DialogAlerta = Dialogos,
                IniciaCronometroTrabalhoNormalAction = () => { },
                IniciaCronometroPausaAction = () => { },
                FinalizaCronometroAction = () => { }
            };
            // Init receives Corte, Trator and the full-day shift as JSON, as the operation list
            // sends them.
            vm.Init(new ApontamentoStartStopViewModel.ParametrosNavegacao { OperacaoProgramadaJson = Json(Corte), EquipamentoJson = Json(Trator), TurnoJson = Json(TurnoDiaTodo) });
            return vm;
        }

        [Fact]
        public void PlayPausaPlayStop_GravaLeiturasProducaoEParadaNoBanco()
        {
            var vm = NovaTela();
            // Hour meter 100 opens the first production.
            vm.Horimetro = 100;
            vm.IniciaProducao();
            Assert.Equal(ApontamentoStartStopViewModel.StatusProducao, vm.StatusAtual);
            // Three taps add one unit each, so this production ends with quantity 3.
            vm.AddClickCommand.Execute(null); vm.AddClickCommand.Execute(null); vm.AddClickCommand.Execute(null);

            vm.Horimetro = 99;
            // A reading below the open production's start is refused, and the minimum shown is
            // that start, 100.
            Assert.False(vm.IsHorimetroValido());
            Assert.Equal(100, vm.HorimetroMinimo);
            vm.Horimetro = 110;
            Assert.True(vm.IsHorimetroValido());
            // Production is not valid before a product is chosen, and the message asks for the
            // product.
            Assert.False(vm.IsProducaoValida());
            Assert.Contains(AppResource.mensagemSelecioneProduto, Dialogos.Mensagens.Last());
            vm.ProdutoClickCommand.Execute(vm.ListaProdutos.First(p => p.Codigo == 300));
            Assert.True(vm.IsProducaoValida());

            // Starting a stop closes the open production at the current reading and opens the stop
            // at it.
            vm.IniciaParada(Quebra.CodigoAssocParadaFamiliaEquip);
            // Quebra allows supplies, so the supplies button shows.
            Assert.True(vm.IsBotaoInsumosVisivel);
            var producao = Boletim(vm.BoletimParadaAtual.CodigoBoletimColheitaOperacao);
            // The production spans readings 100 to 110 and keeps product 300.
            Assert.Equal(new decimal?[] { 100, 110 }, new[] { producao.NumHorimetroIni, producao.NumHorimetroFim });
            Assert.Equal(300, producao.CodigoProduto);
            var parada = Boletim(vm.BoletimParadaAtual.Codigo);
            Assert.Equal(90, parada.CodigoParada);
            Assert.Equal(110, parada.NumHorimetroIni);
            // The stop is open: start reading 110, no end time.
            Assert.Null(parada.DataHoraFimOperacao);

            vm.Horimetro = 105;
            // During the stop the floor is the stop's start reading 110, so 105 is refused.
            Assert.False(vm.IsHorimetroValido());
            vm.Horimetro = 112;
            // Resuming closes the stop at 112 and starts a new production at the same reading.
            vm.IniciaProducao();
            parada = Boletim(parada.Codigo);
            Assert.Equal(112, parada.NumHorimetroFim);
            Assert.NotNull(parada.DataHoraFimOperacao);
            Assert.NotNull(Boletim(producao.Codigo).DataHoraFimOperacao);
            Assert.Equal(112, vm.BoletimColheita.NumHorimetroIni);

            vm.Horimetro = 120;
            // Finishing at 120 closes the second production and leaves the screen idle.
            vm.FinalizaApontamento();
            Assert.Equal(ApontamentoStartStopViewModel.StatusInativo, vm.StatusAtual);
            var ultima = Boletins().Last();
            Assert.Equal(new decimal?[] { 112, 120 }, new[] { ultima.NumHorimetroIni, ultima.NumHorimetroFim });
            // The last row is the second production, 112 to 120, with TipBoletim "O".
            Assert.Equal("O", ultima.TipBoletim);
            // Volume is 3 units × capacity 2.5 = 7.5, and the operation's produced total is the
            // same 7.5.
            Assert.Equal(7.5m, Boletim(producao.Codigo).VlrVolumeApontado);
            Assert.Equal(7.5m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);
        }

        [Fact]
        public void FinalizaProducao_DuracaoEmHorasMenosParadas_EVolumePelaCapacidade()
        {
            var servico = new BoletimColheitaService();
            // Starts a production of 4 units on Trator, then sets its start back 150 minutes and
            // 10 seconds.
            var producao = servico.IniciaProducao(Corte, TurnoDiaTodo, Trator, 10, Frente);
            producao.DataHoraIniOperacao = DateTime.Now.AddMinutes(-150).AddSeconds(-10);
            producao.QtdProducao = 4;
            servico.Salvar(producao);
            var paradas = new BoletimParadaService();
            // A 45-minute stop inside that production.
            var parada = paradas.IniciaParada(producao, Quebra.CodigoAssocParadaFamiliaEquip, 10);
            parada.DataHoraIniOperacao = DateTime.Now.AddMinutes(-60);
            parada.DataHoraFimOperacao = parada.DataHoraIniOperacao.Value.AddMinutes(45);
            paradas.Salvar(parada);

            servico.FinalizaProducao(producao, Corte);

            var gravada = Boletim(producao.Codigo);
            // 150 minutes is 2.5 hours; less the 0.75-hour stop this gives 1.75 hours.
            Assert.Equal(1.75m, gravada.QtdDuracao);
            // 4 units × capacity 2.5 = 10, also written as the operation's total.
            Assert.Equal(10m, gravada.VlrVolumeApontado);
            Assert.Equal(10m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);

            // An activity of type M computes no volume: the operation keeps its produced total.
            Baldeio.TipAtividade = "M";
            // The in-memory total of 3 is what the database holds after finishing.
            Baldeio.ProducaoRealizada = 3;
            servico.FinalizaProducao(servico.IniciaProducao(Baldeio, TurnoDiaTodo, Trator, 10, Frente), Baldeio);
            Assert.Equal(3m, new OperacaoProgramadaService().BuscaPorCodigo(1001).ProducaoRealizada);
        }

        [Fact]
        public void ParadaSemProducaoAberta_CriaProducaoFalsaQueDispensaAsEscolhas()
        {
            var vm = NovaTela();
            vm.Horimetro = 50;
            // A stop with no production open; Refeicao allows no supplies.
            vm.IniciaParada(Refeicao.CodigoAssocParadaFamiliaEquip);

            Assert.Equal(ApontamentoStartStopViewModel.StatusParada, vm.StatusAtual);
            Assert.False(vm.IsBotaoInsumosVisivel);
            // The production created for the stop holds zero quantity and zero readings.
            var falsa = Boletim(vm.BoletimColheita.Codigo);
            Assert.Equal(0, falsa.QtdProducao);
            Assert.Equal(new decimal?[] { 0, 0 }, new[] { falsa.NumHorimetroIni, falsa.NumHorimetroFim });
            // The entered reading 50 goes to the stop, not to that production.
            Assert.Equal(50, Boletim(vm.BoletimParadaAtual.Codigo).NumHorimetroIni);
            // With that zero production open, validation passes with no product chosen and shows
            // no message.
            Assert.True(vm.IsProducaoValida());
            Assert.Empty(Dialogos.Mensagens);
        }

        [Fact]
        public void RetomadaMostraOFornecedor_TrocaDeFornecedorPedeOutroProdutoAnterior()
        {
            // Two previous suppliers for operation 1000, each with two previous products.
            InsereLinhas(new FornecedorAnteriorEntity { Codigo = 1, CodigoOperacaoProgramadaCol = 1000, Descricao = "Serraria" },
                         new FornecedorAnteriorEntity { Codigo = 2, CodigoOperacaoProgramadaCol = 1000, Descricao = "Viveiro" },
                         new ProdutoAnteriorEntity { Codigo = 11, CodigoOperacaoProgramadaCol = 1000, CodigoFornecedor = 1, Descricao = "Toco" },
                         new ProdutoAnteriorEntity { Codigo = 12, CodigoOperacaoProgramadaCol = 1000, CodigoFornecedor = 1, Descricao = "Galho" },
                         new ProdutoAnteriorEntity { Codigo = 13, CodigoOperacaoProgramadaCol = 1000, CodigoFornecedor = 2, Descricao = "Casca" },
                         new ProdutoAnteriorEntity { Codigo = 14, CodigoOperacaoProgramadaCol = 1000, CodigoFornecedor = 2, Descricao = "Lenha" });
            // Leaves a production open in the database for the resumed screen to load.
            new BoletimColheitaService().IniciaProducao(Corte, TurnoDiaTodo, Trator, 10, Frente);
            var vm = new ApontamentoStartStopViewModel { DialogAlerta = Dialogos };
            var avisadas = new System.Collections.Generic.List<string>();
            vm.PropertyChanged += (s, e) => avisadas.Add(e.PropertyName);
            // With no operation JSON, Init loads the open production.
            vm.Init(new ApontamentoStartStopViewModel.ParametrosNavegacao { IsCarregaApontamentoAberto = true });
            Assert.True(vm.IsFornecedorAnteriorVisivel);
            // The flag must be raised after the last full refresh (empty property name), so the
            // view still shows the supplier field after redrawing everything.
            Assert.Contains(nameof(vm.IsFornecedorAnteriorVisivel), avisadas.Skip(avisadas.LastIndexOf(string.Empty)));

            vm.AddClickCommand.Execute(null);
            // A lower-case search narrows the suppliers to one.
            vm.FiltroPesquisa = "serr";
            vm.FornecedorAnteriorClickCommand.Execute(Assert.Single(vm.ListaFornecedorAnterior));
            // Clearing the search brings back the full lists for the next choices.
            vm.FiltroPesquisa = null;
            vm.ProdutoAnteriorClickCommand.Execute(vm.ListaProdutoAnterior.First());
            vm.ProdutoClickCommand.Execute(vm.ListaProdutos.First());
            // Switching to supplier 2 drops the previous product picked for supplier 1, so
            // validation asks for it again.
            vm.FornecedorAnteriorClickCommand.Execute(vm.ListaFornecedorAnterior.Single(f => f.Codigo == 2));
            Assert.False(vm.IsProducaoValida());
            Assert.Contains(AppResource.mensagemSelecioneProdutoAnteriror, Dialogos.Mensagens.Last());
        }

        [Fact]
        public void ValidaInicio_RecusaEquipamentoForaDaVigenciaETurnoForaDeHora()
        {
            var servico = new BoletimColheitaService();
            // Trator is current and the full-day shift covers now.
            servico.ValidaInicioApontamento(TurnoDiaTodo, Trator);
            // An equipment starting today with no end date is already valid.
            servico.ValidaInicioApontamento(TurnoDiaTodo, new Equipamento { DataInicio = Hoje });
            // A shift across midnight stored on one date, its end an hour from now and its start an hour later.
            var dia = new DateTime(2020, 1, 1);
            // The shift starts two hours after now and ends one hour after now; read as crossing
            // midnight, it covers the present moment.
            servico.ValidaInicioApontamento(new Turno { HoraInicio = dia + DateTime.Now.AddHours(2).TimeOfDay, HoraFim = dia + DateTime.Now.AddHours(1).TimeOfDay }, Trator);

            var vencido = new Equipamento { DataInicio = Hoje.AddDays(-30), DataFim = Hoje.AddDays(-1) };
            // A shift lying entirely in the future.
            var turnoFora = new Turno { HoraInicio = DateTime.Now.AddHours(1), HoraFim = DateTime.Now.AddHours(2) };
            // Both faults come in one exception, each message in its text.
            var erro = Assert.Throws<Exception>(() => servico.ValidaInicioApontamento(turnoFora, vencido));
            Assert.Contains(AppResource.mensagemErroPeriodoEquipamentoInvalido, erro.Message);
            Assert.Contains(AppResource.mensagemErroTurnoInvalido, erro.Message);
        }

        [Fact]
        public void EdicaoDaParada_SubstituiOsInsumosGravados()
        {
            // A production with a Quebra stop carrying two oil supplies, quantities 1 and 2.
            var producao = new BoletimColheitaService().IniciaProducao(Corte, TurnoDiaTodo, Trator, 10, Frente);
            var paradas = new BoletimParadaService();
            var parada = paradas.IniciaParada(producao, Quebra.CodigoAssocParadaFamiliaEquip, 10);
            parada.ListaBoletinsInsumo = new ObservableCollection<BoletimInsumo>
            {
                new BoletimInsumo { ObjMaterial = Oleo, QtdUtilizada = 1 },
                new BoletimInsumo { ObjMaterial = Oleo, QtdUtilizada = 2 }
            };
            paradas.Salvar(parada);

            var messenger = Mvx.Resolve<IMvxMessenger>();
            var tela = new ParadaStartStopTabViewModel();
            // The stop is read back from the database and passed as JSON.
            tela.Init(new ParadaStartStopTabViewModel.ParametrosNavegacao { BoletimParadaJson = Json(Boletim(parada.Codigo)) });
            // The tabs are joined by hand, each pointing at the parent, and filled in order: stop
            // first, then supplies.
            tela.TabParadaViewModel = new ParadaStartStopEditViewModel { ViewModelPai = tela };
            tela.TabParadaViewModel.PreenchePagina();
            tela.TabInsumosViewModel = new ListaInsumosStartStopViewModel(messenger) { ViewModelPai = tela };
            tela.TabInsumosViewModel.PreencherPagina();
            // Both saved supplies load.
            Assert.Equal(2, tela.TabInsumosViewModel.BoletinsInsumo.Count);

            var editado = tela.TabInsumosViewModel.BoletinsInsumo[0];
            editado.QtdUtilizada = 7;
            // A message with index 0 replaces the first supply, now quantity 7.
            messenger.Publish(new InsumoEditMessage(this, 0, editado));
            tela.TabInsumosViewModel.BoletinsInsumo.RemoveAt(1);
            // A message without an index adds a supply of 3.
            messenger.Publish(new InsumoEditMessage(this, new BoletimInsumo { ObjMaterial = Oleo, QtdUtilizada = 3 }));
            // Saving writes the list as it stands: 7 and 3, without the removed supply of 2.
            tela.SalvarClickCommand.Execute(null);

            var gravados = new BoletimInsumoService().ListaBoletinsPorBoletimParada(parada.Codigo.Value);
            Assert.Equal(new decimal?[] { 7, 3 }, gravados.OrderBy(i => i.CodigoBoletimInsumoCol).Select(i => i.QtdUtilizada));
            // Saving closes the screen once.
            Assert.Equal(1, Telas.Fechados);

            // Another stop chosen: a supply opened from the list takes its code.
            tela = new ParadaStartStopTabViewModel();
            tela.Init(new ParadaStartStopTabViewModel.ParametrosNavegacao { BoletimParadaJson = Json(Boletim(parada.Codigo)) });
            tela.TabParadaViewModel = new ParadaStartStopEditViewModel { ViewModelPai = tela };
            tela.TabParadaViewModel.PreenchePagina();
            tela.TabInsumosViewModel = new ListaInsumosStartStopViewModel(messenger) { ViewModelPai = tela };
            tela.TabInsumosViewModel.PreencherPagina();
            // Picking Refeicao (code 91) changes which stop a supply screen is opened for.
            tela.TabParadaViewModel.ParadaClickCommand.Execute(Refeicao);
            tela.TabInsumosViewModel.BoletinsInsumo.Add(new BoletimInsumo { ObjMaterial = Oleo, QtdUtilizada = 1 });
            tela.TabInsumosViewModel.BoletimInsumoClickCommand.Execute(tela.TabInsumosViewModel.BoletinsInsumo[0]);
            // The supply screen request carries the new stop's code as text.
            Assert.Equal("91", Telas.Pedidos.Last().ParameterValues["CodigoParada"]);

            // The supply screen checks on the save tap, not when a binding asks CanExecute.
            var novo = new BoletimInsumoStartStopEditViewModel(messenger);
            novo.Init(new BoletimInsumoStartStopEditViewModel.ParametrosInicializacao { CodigoParada = "91" });
            // Asking CanExecute must show no message.
            novo.SalvarCommand.CanExecute(null);
            Assert.Empty(Dialogos.Mensagens);
            novo.SalvarCommand.Execute(null);
            // Only executing runs the checks, and with no material chosen exactly one message
            // appears.
            Assert.Contains(AppResource.mensagemSelecioneUmMaterial, Assert.Single(Dialogos.Mensagens));
        }

        [Fact]
        public void InsumoDaParada_QuantidadeTemDeSerPositiva_EGravaComAParadaESuaUnidade()
        {
            var producao = new BoletimColheitaService().IniciaProducao(Corte, TurnoDiaTodo, Trator, 10, Frente);
            var parada = new BoletimParadaService().IniciaParada(producao, Quebra.CodigoAssocParadaFamiliaEquip, 10);
            var edicao = new InsumoStartStopEditViewModel();
            // The supply screen for a Quebra stop.
            edicao.Init(new InsumoStartStopEditViewModel.Parametros { BoletimParadaJson = Json(parada) });
            edicao.PreencherPagina();
            // Oil is Quebra's only material and comes preselected.
            Assert.Equal(70, edicao.SelectedMaterial.CodigoMaterial);

            // Zero is refused on save, with one message and no row written.
            edicao.BoletimInsumo.QtdUtilizada = 0;
            edicao.SalvarCommand.CanExecute(null);
            Assert.Empty(Dialogos.Mensagens);
            edicao.SalvarCommand.Execute(null);
            Assert.Contains(AppResource.mensagemQuantidadeMenorQueZero, Assert.Single(Dialogos.Mensagens));
            Assert.Empty(new BoletimInsumoService().Listar());

            // Two is accepted, and the list screen then reads exactly one supply back.
            edicao.BoletimInsumo.QtdUtilizada = 2;
            edicao.SalvarCommand.Execute(null);
            var lista = new InsumoStartStopViewModel();
            lista.Init(new InsumoStartStopViewModel.Parametros { BoletimParadaJson = Json(parada) });
            lista.PreenchePagina();
            var insumo = Assert.Single(lista.ListaBoletinsInsumo);
            // The saved supply holds material 70 and unit 1.
            Assert.Equal(new int?[] { 70, 1 }, new[] { insumo.CodigoMaterial, insumo.CodigoUnidadeInsumo });
            // Saving closed the edit screen once.
            Assert.Equal(1, Telas.Fechados);
        }

        [Fact]
        public void EdicaoDeApontamentoFechado_RecalculaOVolumeESubstituiNaOperacao()
        {
            var servico = new BoletimColheitaService();
            var producao = servico.IniciaProducao(Corte, TurnoDiaTodo, Trator, 10, Frente);
            producao.QtdProducao = 4;
            producao.CodigoFornecedorAnterior = 2;
            // 4 units × 2.5 gives a total of 10 on operation 1000.
            servico.FinalizaProducao(producao, Corte);
            Assert.Equal(10m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);

            // The saved previous supplier comes back, and one no longer offered leaves none chosen.
            InsereLinhas(new FornecedorAnteriorEntity { Codigo = 1, CodigoOperacaoProgramadaCol = 1000, Descricao = "Serraria" },
                         new FornecedorAnteriorEntity { Codigo = 2, CodigoOperacaoProgramadaCol = 1000, Descricao = "Viveiro" });
            var outroFornecedor = Boletim(producao.Codigo);
            outroFornecedor.CodigoFornecedorAnterior = 99;
            // Init with supplier 99, absent from the list, must complete.
            new ApontamentoStartStopEditViewModel().Init(new ApontamentoStartStopEditViewModel.Parametros { BoletimJson = Json(outroFornecedor) });
            var carregamento = new Carregamento();
            var vm = new ApontamentoStartStopEditViewModel { Carregamento = carregamento };
            // A second screen with the stored log preselects supplier 2.
            vm.Init(new ApontamentoStartStopEditViewModel.Parametros { BoletimJson = Json(Boletim(producao.Codigo)) });
            Assert.Equal(2, vm.FornecedorAnteriorSelecionado.Codigo);
            // A search in lower case narrows the products to one, which still has to be chosen; the
            // checks run on the tap, not when a binding asks CanExecute.
            vm.FiltroPesquisa = "pin";
            Assert.Equal("Pinus", Assert.Single(vm.ListaProdutos).Descricao);
            // The zero only shows that CanExecute raises no message; the save below uses 6.
            vm.Boletim.QtdProducao = 0;
            vm.SalvarCommand.CanExecute(null);
            Assert.Empty(Dialogos.Mensagens);
            vm.Boletim.QtdProducao = 6;
            vm.SalvarCommand.Execute(null);
            // Saving with the search-narrowed list and no product chosen gives one product
            // message.
            Assert.Contains(AppResource.mensagemSelecioneProduto, Assert.Single(Dialogos.Mensagens));
            vm.ProdutoClickCommand.Execute(vm.ListaProdutos.Single());
            vm.SalvarCommand.Execute(null);
            // The save ends with Finaliza, which the test waits for.
            carregamento.Aguarda();

            Assert.Equal(301, Boletim(producao.Codigo).CodigoProduto);
            // 6 × 2.5 = 15 replaces the earlier 10 on the log and on the operation instead of
            // adding to it.
            Assert.Equal(15m, Boletim(producao.Codigo).VlrVolumeApontado);
            Assert.Equal(15m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);
        }

        [Fact]
        public void ListaDeParadas_AgrupaPorTipo_EApagarAPesquisaVoltaAListaToda()
        {
            var vm = new ListaParadaViewModel();
            // Stops of family 3: Quebra and Refeicao.
            vm.PreenchePagina(3);
            // Groups are named by stop type, mechanical for M and operational for O.
            Assert.Equal(new[] { AppResource.textParadaMecanica, AppResource.textParadaOperacional }, vm.ListaParadasAgrupadas.Select(g => g.Agrupador).OrderBy(s => s));

            vm.FiltroPesquisa = "refei";
            Assert.Equal("Refeição", Assert.Single(Assert.Single(vm.ListaParadasAgrupadas)).DescricaoParada);
            // An empty search brings back both groups.
            vm.FiltroPesquisa = "";
            Assert.Equal(2, vm.ListaParadasAgrupadas.Count);
        }
    }

    /// <summary>J8: manual log save, checks, stops, delete.</summary>
    public class RegrasManualTests : RegrasCampoBase
    {
        /// <summary>
        /// Matches the operations' DataPrevista.
        /// </summary>
        private static readonly DateTime Dia = new DateTime(2026, 3, 5);

        private BoletimColheita NovoManual(Turno turno, params BoletimParada[] paradas)
        {
            // A manual log on Dia from 22:00 to 02:00 of the same date, 4 units of product 300 on
            // Trator, with the given stops.
            return new BoletimColheita
            {
                DataOperacao = Dia, DataHoraIniOperacao = Dia.AddHours(22), DataHoraFimOperacao = Dia.AddHours(2),
                ObjTurno = turno, ObjFrenteOperacao = Frente, ObjEquipamento = Trator, QtdProducao = 4, CodigoProduto = 300,
                ListaBoletinsParada = new ObservableCollection<BoletimParada>(paradas)
            };
        }

        [Fact]
        public void Salvar_VirandoAMeiaNoiteOFimVaiParaODiaSeguinte_ParadaForaDoTurnoERecusada()
        {
            // A 22:00–06:00 night shift.
            var noite = new Turno { Codigo = 2, Descricao = "Noite", HoraInicio = new DateTime(2020, 1, 1, 22, 0, 0), HoraFim = new DateTime(2020, 1, 2, 6, 0, 0) };
            // The stop runs from 23:00 to 00:30, both times on Dia.
            var parada = new BoletimParada { ObjParada = Refeicao, DataHoraIniOperacao = Dia.AddHours(23), DataHoraFimOperacao = Dia.AddMinutes(30) };
            var boletim = NovoManual(noite, parada);
            new BoletimColheitaService().SalvaApontamentoManual(boletim, Corte);

            var gravado = Boletim(boletim.Codigo);
            // The 02:00 end is before the 22:00 start, so it is saved on the next day.
            Assert.Equal(Dia.AddDays(1).AddHours(2), gravado.DataHoraFimOperacao);
            var paradaGravada = Assert.Single(new BoletimParadaService().ListaPorCodigoBoletimColheita(boletim.Codigo.Value));
            // The stop's end, earlier than its start, moves to the next day too.
            Assert.Equal(Dia.AddDays(1).AddMinutes(30), paradaGravada.DataHoraFimOperacao);
            // The stop code is taken from ObjParada.
            Assert.Equal(91, paradaGravada.CodigoParada);

            // 21:00–21:30 lies before the 22:00 shift start, so the save throws.
            var fora = NovoManual(noite, new BoletimParada { ObjParada = Refeicao, DataHoraIniOperacao = Dia.AddHours(21), DataHoraFimOperacao = Dia.AddHours(21.5) });
            var erro = Assert.Throws<Exception>(() => new BoletimColheitaService().SalvaApontamentoManual(fora, Corte));
            Assert.Equal(AppResource.mensagemParadasForaTurno, erro.Message);
        }

        [Fact]
        public void SalvarDeNovoSubstituiOVolume_ExcluirDevolveOVolumeEApagaTudo()
        {
            var servico = new BoletimColheitaService();
            var parada = new BoletimParada { ObjParada = Quebra, DataHoraIniOperacao = Dia.AddHours(23), DataHoraFimOperacao = Dia.AddHours(23.5),
                ListaBoletinsInsumo = new ObservableCollection<BoletimInsumo> { new BoletimInsumo { ObjMaterial = Oleo, QtdUtilizada = 1 } } };
            var boletim = NovoManual(TurnoDiaTodo, parada);
            // Start 08:00 and end 23:54 (0.9 h is 54 minutes), both inside the full-day shift.
            boletim.DataHoraIniOperacao = Dia.AddHours(8);
            boletim.DataHoraFimOperacao = Dia.AddHours(23.9);
            servico.SalvaApontamentoManual(boletim, Corte);
            // 4 × 2.5 = 10 on the operation, and the pending-log flag is set.
            Assert.Equal(10m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);
            Assert.True(Prefs.GetInformacaoBooleana("IsApontamentoPendente"));

            boletim.QtdProducao = 2;
            // Saving the same log with 2 replaces the total with 5, still with one production row
            // and one stop row.
            servico.SalvaApontamentoManual(boletim, Corte);
            Assert.Equal(5m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);
            Assert.Equal(2, Boletins().Count);

            // Removing takes the rows and supplies, gives back the volume down to 0 and clears the
            // pending flag.
            servico.Remover(boletim);
            Assert.Empty(Boletins());
            Assert.Empty(new BoletimInsumoService().Listar());
            Assert.Equal(0m, new OperacaoProgramadaService().BuscaPorCodigo(1000).ProducaoRealizada);
            Assert.False(Prefs.GetInformacaoBooleana("IsApontamentoPendente"));
        }

        /// <summary>The manual log's tab and its fields tab, joined as the app's screens join them, loaded.</summary>
        private ApontamentoManualEditViewModel TelaManual(Action<BoletimColheita> boletim = null)
        {
            var aba = new ApontamentoManualTabViewModel { Carregamento = new Carregamento() };
            // The tab starts from Corte, with null equipment and shift.
            aba.Init(new ApontamentoManualTabViewModel.Parametros { OperacaoProgramadaJson = Json(Corte), EquipamentoJson = Json(null), TurnoJson = Json(null) });
            // Lets a test change the tab's static log before the edit screen loads.
            boletim?.Invoke(ApontamentoManualTabViewModel.BoletimApontamento);
            var carregamento = new Carregamento();
            // A separate loading object, so the wait below is for the edit screen's load alone.
            var edicao = new ApontamentoManualEditViewModel(Mvx.Resolve<IMvxMessenger>()) { Carregamento = carregamento, ViewModelPai = aba };
            aba.TabApontamentoViewModel = edicao;
            edicao.PreenchePagina();
            carregamento.Aguarda();
            return edicao;
        }

        [Fact]
        public void EdicaoManual_DataMudaOEquipamento_FimAntesDoInicioNoDiaSeguinteAoDaOperacao_ValidaAoSalvar()
        {
            // A stored product missing from the list: the load ends with a message.
            TelaManual(b => b.CodigoProduto = 999);
            // A product code absent from Corte's products ends the load with one message.
            Assert.Single(Dialogos.Mensagens);

            var edicao = TelaManual();
            var aba = edicao.ViewModelPai;
            // CanExecute is true and adds no message; the one present comes from the load above.
            Assert.True(aba.SalvarCommand.CanExecute(null));
            Assert.Single(Dialogos.Mensagens);
            // An equipment whose period ended leaves the choice when the date moves past it.
            edicao.DataOperacao = Hoje.AddDays(-1);
            // Equipment 8 ended yesterday and is still selectable for yesterday's date.
            edicao.SelectedEquipamento = edicao.ListaEquipamentosAgrupados.SelectMany(g => g).Single(e => e.CodigoEquipamento == 8);
            edicao.DataOperacao = Hoje;
            // Moving the date to today clears the choice both on the screen and on the tab's log.
            Assert.Null(edicao.SelectedEquipamento);
            Assert.Null(ApontamentoManualTabViewModel.BoletimApontamento.CodigoEquipamento);

            // On the equipment's first day it is valid.
            edicao.DataOperacao = Hoje.AddDays(-30);
            // Trator 5's first day is 30 days ago.
            edicao.SelectedEquipamento = edicao.ListaEquipamentosAgrupados.SelectMany(g => g).Single(e => e.CodigoEquipamento == 5);
            aba.SalvarCommand.Execute(null);
            // Whatever else the save reports, the period message is absent.
            Assert.DoesNotContain(AppResource.mensagemErroPeriodoEquipamentoInvalido, Dialogos.Mensagens.Last());
            edicao.DataOperacao = null;
            aba.SalvarCommand.Execute(null);
            // A cleared date is asked for on save.
            Assert.Contains(AppResource.mensagemSelecioneData, Dialogos.Mensagens.Last());

            edicao.DataOperacao = Dia;
            edicao.HoraInicio = "22:00";
            edicao.HoraFim = "02:00";
            // Setting the hours fills the tab's log at once; 02:00 is before 22:00, so it goes to
            // the next day.
            Assert.Equal(Dia.AddDays(1).AddHours(2), ApontamentoManualTabViewModel.BoletimApontamento.DataHoraFimOperacao);
        }

        [Fact]
        public void EdicaoDaParadaManual_MostraOsHorimetrosGravados()
        {
            var producao = new BoletimColheitaService().IniciaProducao(Corte, TurnoDiaTodo, Trator, 10, Frente);
            // A stop saved with readings 120.5 to 130 and a 09:00 start on Dia.
            var parada = new BoletimParada(producao) { ObjParada = Quebra, NumHorimetroIni = 120.5m, NumHorimetroFim = 130m, DataHoraIniOperacao = Dia.AddHours(9) };
            new BoletimParadaService().Salvar(parada);
            // The static manual log gets Trator before the stop tab loads.
            ApontamentoManualTabViewModel.BoletimApontamento = new BoletimColheita { ObjEquipamento = Trator };

            var gravada = new BoletimParadaService().ListaPorCodigoBoletimColheita(producao.Codigo.Value)[0];
            // The stored row gets its stop back by code before being passed on.
            gravada.ObjParada = new ParadaService().BuscaPorCodigo(gravada.CodigoAssocParada);
            var pai = new ParadaInsumoViewModel();
            // The parent takes the stop as JSON, with its position given as the text "0".
            pai.Init(new ParadaInsumoViewModel.ParametrosIncializacao { PosicaoBoletimParada = "0", BoletimParadaJson = Json(gravada) });
            var aba = new BoletimParadaManualEditViewModel { ViewModelPai = pai };
            // The tab fills from its parent's stop.
            aba.PreencherPagina();

            Assert.Equal(120.5m, aba.HorimetroInicio);
            Assert.Equal(130m, aba.HorimetroFim);
            Assert.Equal("09:00", aba.HoraInicio);
            Assert.Equal(90, aba.SelectedParada.CodigoParada);
        }
    }

    /// <summary>J9: look-ups of manual and start/stop logs.</summary>
    public class RegrasConsultaTests : RegrasCampoBase
    {
        /// <summary>
        /// Saves a production row directly, on front 10, shift 1 and equipment association 500,
        /// with the typist also as operator.
        /// </summary>
        private static BoletimColheita Gravado(DateTime inicio, DateTime fim, int? qtdProducao, int digitador = 7, int operacao = 1000)
        {
            var boletim = new BoletimColheita
            {
                CodigoOperacaoProgramadaCol = operacao, CodigoFrenteOperacao = 10, CodigoTurno = 1, CodigoFuncionarioDigitador = digitador,
                CodigoFuncionarioOperador = digitador, CodigoAssocEquipamento = 500, DataOperacao = inicio.Date,
                DataHoraIniOperacao = inicio, DataHoraFimOperacao = fim, QtdProducao = qtdProducao
            };
            new BoletimColheitaService().Salvar(boletim);
            return boletim;
        }

        [Fact]
        public void ConsultaManual_AgrupaPorDataSemParadasNemOutroDigitador_EPesquisa()
        {
            var dia = new DateTime(2026, 3, 5);
            // A 2-hour log on Dia, with a stop added below.
            var primeiro = Gravado(dia.AddHours(8), dia.AddHours(10), 3);
            // The next day's log, on operation 1001.
            Gravado(dia.AddDays(1).AddHours(8), dia.AddDays(1).AddHours(9), 2, operacao: 1001);
            // Same day, but another typist (8).
            Gravado(dia.AddHours(8), dia.AddHours(9), 2, digitador: 8);
            new BoletimParadaService().Salvar(new BoletimParada(primeiro) { ObjParada = Quebra, DataHoraIniOperacao = dia.AddHours(9), DataHoraFimOperacao = dia.AddHours(9.5) });

            var carregamento = new Carregamento();
            var vm = new ConsultaApontamentoManualViewModel { Carregamento = carregamento };
            // Choosing date grouping loads the list, and the wait is for its Finaliza.
            vm.FiltroAgrupamentoClickCommand.Execute(AgrupamentoBoletimColheitaType.DataOperacao);
            carregamento.Aguarda();

            // Each day has one log: the stop row and the other typist's log are left out.
            Assert.Equal(new[] { "05/03/2026:1", "06/03/2026:1" }, vm.ListaBoletinsAgrupados.Select(g => g.Agrupador + ":" + g.Count));
            // The search matches operation 1001's description and keeps only its day.
            vm.FiltroPesquisa = "baldeio";
            Assert.Equal("06/03/2026", Assert.Single(vm.ListaBoletinsAgrupados).Agrupador);
        }

        [Fact]
        public void ConsultaStartStop_DoDiaSemProducaoFalsa_ParadaComAOperacaoDoPai_ETotais()
        {
            // Today 08:00–10:00, 5 units, with a 30-minute stop.
            var producao = Gravado(Hoje.AddHours(8), Hoje.AddHours(10), 5);
            new BoletimParadaService().Salvar(new BoletimParada(producao) { ObjParada = Quebra, DataHoraIniOperacao = Hoje.AddHours(8.5), DataHoraFimOperacao = Hoje.AddHours(9) });
            // A zero-quantity log, like the one a stop without production creates.
            Gravado(Hoje.AddHours(11), Hoje.AddHours(12), 0);
            // Yesterday's log is outside the day.
            Gravado(Hoje.AddDays(-1).AddHours(8), Hoje.AddDays(-1).AddHours(12), 5);

            var vm = new ConsultaApontamentoStartStopViewModel { Carregamento = new Carregamento() };
            vm.PreenchePagina();

            // What is left is today's production and its stop.
            Assert.Equal(2, vm.ListaBoletinsColheita.Count);
            var parada = vm.ListaBoletinsColheita.Single(b => b.CodigoParada != null);
            // The stop shows the operation of the production it belongs to.
            Assert.Equal(1000, parada.OperacaoProgramada.Codigo);
            Assert.Equal("Quebra de motor", parada.ObjParada.DescricaoParada);
            // Production time is 2 hours less the 0.5-hour stop, giving 1.5; the stop adds 0.5.
            Assert.Equal(1.5m, vm.TempoTotalProducao);
            Assert.Equal(0.5m, vm.TempoTotalParada);
        }
    }
}

/*
 * Builds a fresh app environment for each test instance. It creates a unique temp folder holding
 * the SQLite file and resets the Mvx container. It registers recording dialogs, preferences and a
 * presenter, then seeds one front's field data through the app's own services and DAOs. Tests read
 * results back through Boletim and Boletins, and inspect Dialogos.Mensagens, Telas.Pedidos and
 * Telas.Fechados, or wait with Carregamento.Aguarda. Dispose clears the session, the container and
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using SQLite;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// Shared ground of the field rule tests: a fresh SQLite file as the app's Setup points
    /// ControleArquivoBanco at, a fresh Mvx container with the Json and Messenger plugins, small
    /// recording dialogs/presenter, and one operator's field data (fronts, shift, equipment,
    /// scheduled operations, stops, materials, products).
    /// </summary>
    public abstract class RegrasCampoBase : IDisposable
    {
        /// <summary>
        /// In-memory preferences; a key never stored reads as null.
        /// </summary>
        protected class Preferencias : IControlePreferencias
        {
            private readonly Dictionary<string, string> _valores = new Dictionary<string, string>();
            public string GetInformacao(string chave) { string v; return _valores.TryGetValue(chave, out v) ? v : null; }
            public void ArmazenaInformacao(string chave, string informacao) { _valores[chave] = informacao; }
            public void ArmazenaInformacao(string chave, bool valor) { _valores[chave] = valor.ToString(); }
            /// <summary>
            /// A flag counts as set only when stored as true.ToString(), so a missing key or any
            /// other text reads false.
            /// </summary>
            public bool GetInformacaoBooleana(string chave) { return GetInformacao(chave) == true.ToString(); }
        }

        /// <summary>
        /// One object answers alert, error and success dialogs. It keeps only the message text,
        /// drops titles, and never calls the close actions.
        /// </summary>
        protected class Dialogo : IDialogAlerta, IDialogErro, IDialogSucessoAndroid
        {
            public readonly List<string> Mensagens = new List<string>();
            public void Abre(string mensagem) { Mensagens.Add(mensagem); }
            public void Abre(string titulo, string mensagem) { Mensagens.Add(mensagem); }
            public void Abre(string titulo, string mensagem, Action OnClose) { Mensagens.Add(mensagem); }
            public void Abre(string mensagem, Action OnClose) { Mensagens.Add(mensagem); }
        }

        /// <summary>
        /// Records each navigation request and counts closes, showing nothing.
        /// </summary>
        protected class Apresentador : IMvxViewPresenter
        {
            public readonly List<MvxViewModelRequest> Pedidos = new List<MvxViewModelRequest>();
            public int Fechados;
            public void Show(MvxViewModelRequest request) { Pedidos.Add(request); }
            public void Close(IMvxViewModel toClose) { Fechados++; }
        }

        protected class Carregamento : ICarregamento
        {
            public int Finalizados;
            public void Inicia(string mensagem) { }
            public void Inicia(string titulo, string mensagem) { }
            public void Inicia(string mensagem, bool cancelavel) { }
            public void Inicia(string titulo, string mensagem, bool cancelavel) { }
            public void Inicia(string mensagem, Action cancelamentoAction) { }
            public void Inicia(string titulo, string mensagem, Action cancelamentoAction) { }
            public string Mensagem { set { } }
            public string Titulo { set { } }
            /// <summary>
            /// Interlocked keeps the count exact when Finaliza runs on a thread-pool thread while
            /// the test spins.
            /// </summary>
            public void Finaliza() { Interlocked.Increment(ref Finalizados); }

            /// <summary>The async void commands end with Finaliza; waits for it.</summary>
            public void Aguarda(int vezes = 1)
            {
                // Spins until the count reaches vezes or 10 seconds pass, then asserts. The count
                // covers every finish since creation, so a second command on the same object needs
                // vezes = 2.
                SpinWait.SpinUntil(() => Finalizados >= vezes, 10000);
                Assert.True(Finalizados >= vezes, "carregamento não finalizado");
            }
        }

        private class BancoTemporario : IControleArquivoBanco
        {
            public string Path { get; set; }
            /// <summary>
            /// Writes the whole byte array over the file at Path.
            /// </summary>
            public void SubstituiBancoDeDados(byte[] bancoSqlite) { File.WriteAllBytes(Path, bancoSqlite); }
        }

        /// <summary>
        /// A new GUID per instance gives each test its own folder and database.
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "dratevik-campo-" + Guid.NewGuid().ToString("N"));
        protected readonly Preferencias Prefs = new Preferencias();
        protected readonly Dialogo Dialogos = new Dialogo();
        protected readonly Apresentador Telas = new Apresentador();

        /// <summary>
        /// Operador and Lider share user and employee codes and differ only in FlagLider, so a test
        /// switches role by swapping the session user.
        /// </summary>
        protected readonly Usuario Operador = new Usuario { Codigo = 1, CodigoFuncionario = 7, Nome = "Ana", FlagLider = "N", FlagConfig = "N" };
        protected readonly Usuario Lider = new Usuario { Codigo = 1, CodigoFuncionario = 7, Nome = "Ana", FlagLider = "S", FlagConfig = "N" };
        protected FrenteOperacao Frente;
        protected Turno TurnoDiaTodo;
        protected Equipamento Trator, Caminhao;
        protected OperacaoProgramada Corte, Baldeio, Manual;
        protected Parada Quebra, Refeicao;
        protected Material Oleo;

        protected RegrasCampoBase()
        {
            Directory.CreateDirectory(_pasta);
            // The view models' async commands resume on the thread pool while a test waits.
            SynchronizationContext.SetSynchronizationContext(null);
            // Resets the container before anything registers, so nothing left by an earlier test
            // is resolved.
            MvxSimpleIoCContainer.Initialize();
            // The file name is set before the native control, whose Path is built from it.
            ControleArquivoBanco.NomeArquivoSqlite = "colheita.sqlite";
            // Points the app's database at this test's folder.
            ControleArquivoBanco.Instance.ControleNativo = new BancoTemporario { Path = Path.Combine(_pasta, ControleArquivoBanco.NomeArquivoSqlite) };
            // The Json plugin must be loaded before Json resolves IMvxJsonConverter.
            MvvmCross.Plugins.Json.PluginLoader.Instance.EnsureLoaded();
            MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
            Mvx.RegisterSingleton<IControlePreferencias>(Prefs);
            Mvx.RegisterSingleton<IDialogAlerta>(Dialogos);
            Mvx.RegisterSingleton<IDialogErro>(Dialogos);
            Mvx.RegisterSingleton<IDialogSucessoAndroid>(Dialogos);
            Mvx.RegisterSingleton<IMvxViewPresenter>(Telas);
            // Stored through the bool overload, so it reads back as true.
            Prefs.ArmazenaInformacao("IsExisteOperacoesLocais", true);
            SessaoUsuario<Usuario>.Usuario = Operador;
            // Seeding comes last: the services write through the database and container set up
            // above.
            Semeia();
        }

        public void Dispose()
        {
            SessaoUsuario<Usuario>.Usuario = null;
            MvxSimpleIoCContainer.Initialize();
            // A failed delete throws IOException, which is ignored so cleanup does not fail the
            // test.
            try { Directory.Delete(_pasta, true); } catch (IOException) { }
        }

        /// <summary>
        /// Dates relative to today keep the equipment periods and the day's look-ups valid whenever
        /// the tests run.
        /// </summary>
        protected static DateTime Hoje => DateTime.Today;

        private void Semeia()
        {
            // Front 10 is the employee's front and owns every seeded equipment; front 11 only adds
            // a second choice to the front filter.
            Frente = new FrenteOperacao { Codigo = 10, Descricao = "Frente Norte", CodigoFornecedor = 100, TipRegraCalculoDuracao = "T", FlagOperadorObrigatorio = "S" };
            new FrenteOperacaoService().Salvar(Frente);
            new FrenteOperacaoService().Salvar(new FrenteOperacao { Codigo = 11, Descricao = "Frente Sul", CodigoFornecedor = 100, TipRegraCalculoDuracao = "R", FlagOperadorObrigatorio = "N" });
            // Employee 7 matches the CodigoFuncionario of both seeded users.
            new Core.Dao.FuncionarioDao().Insere(new Funcionario { Codigo = 7, CodigoFrenteOperacao = 10, Nome = "Ana", DataInicio = Hoje.AddDays(-10) });
            // Links user 1 to unit 50, the unit of the first three operations.
            new UsuarioUnidadeGestaoService().Salvar(new UsuarioUnidadeGestao { Codigo = 1, CodigoUsuario = 1, CodigoUnidadeGestao = 50 });
            // Runs 00:00 to 23:59:59, so a start at any time of day falls inside the shift.
            TurnoDiaTodo = new Turno { Codigo = 1, Descricao = "Dia", CodigoFornecedor = 100, HoraInicio = new DateTime(2020, 1, 1, 0, 0, 0), HoraFim = new DateTime(2020, 1, 1, 23, 59, 59), NumeroHoras = 24 };
            new TurnoService().Salvar(TurnoDiaTodo);

            // Trator's capacity 2.5 is the factor behind the volume asserts: 3 units give 7.5, 4
            // give 10, 6 give 15.
            Trator = new Equipamento { CodigoAssocEquipFrenteOper = 500, CodigoEquipamento = 5, CodigoFrenteOperacao = 10, Descricao = "Trator 5", DescricaoFamilia = "Trator", CodigoFamiliaEquipamento = 3, CodigoFornecedor = 100, DataInicio = Hoje.AddDays(-30), ValorCapacidade = 2.5m };
            Caminhao = new Equipamento { CodigoAssocEquipFrenteOper = 501, CodigoEquipamento = 6, CodigoFrenteOperacao = 10, Descricao = "Caminhão 6", DescricaoFamilia = "Caminhão", CodigoFamiliaEquipamento = 4, CodigoFornecedor = 100, DataInicio = Hoje.AddDays(-30), ValorCapacidade = 1m };
            new EquipamentoService().Salvar(Trator);
            new EquipamentoService().Salvar(Caminhao);
            // Equipment 8, also family 3, ended yesterday, so only Trator 5 and Caminhão 6 are
            // current today.
            new EquipamentoService().Salvar(new Equipamento { CodigoAssocEquipFrenteOper = 502, CodigoEquipamento = 8, CodigoFrenteOperacao = 10, Descricao = "Trator 8", DescricaoFamilia = "Trator", CodigoFamiliaEquipamento = 3, CodigoFornecedor = 100, DataInicio = Hoje.AddDays(-30), DataFim = Hoje.AddDays(-1) });

            // Corte and Baldeio are mechanized in unit 50, Manual is not mechanized, and the
            // fourth operation sits in unit 60.
            Corte = Operacao(1000, "OS-A", "Corte", "P1", "T1", SimNaoType.Sim, 50);
            Baldeio = Operacao(1001, "OS-B", "Baldeio", "P2", "T9", SimNaoType.Sim, 50);
            Manual = Operacao(1002, "OS-C", "Plantio", "P1", "T1", SimNaoType.Nao, 50);
            Operacao(1003, "OS-D", "Capina", "P3", "T3", SimNaoType.Sim, 60);

            // Quebra (type M) allows supplies and Oleo belongs to it; Refeicao (type O) does not;
            // both are for family 3.
            Quebra = new Parada { CodigoAssocParadaFamiliaEquip = 900, CodigoParada = 90, CodigoFamiliaEquipamento = 3, DescricaoParada = "Quebra de motor", TipoParada = "M", FlagAdicionarInsumo = "S" };
            Refeicao = new Parada { CodigoAssocParadaFamiliaEquip = 901, CodigoParada = 91, CodigoFamiliaEquipamento = 3, DescricaoParada = "Refeição", TipoParada = "O", FlagAdicionarInsumo = "N" };
            new ParadaService().Salvar(Quebra);
            new ParadaService().Salvar(Refeicao);
            Oleo = new Material { CodigoParada = 90, CodigoMaterial = 70, DescricaoMaterial = "Óleo" };
            new Core.Dao.MaterialDao().Insere(Oleo);
            // Products 300 and 301 belong only to operation 1000.
            InsereLinhas(new ProdutoEntity { Codigo = 300, CodigoOperacaoProgCol = 1000, Descricao = "Eucalipto" },
                         new ProdutoEntity { Codigo = 301, CodigoOperacaoProgCol = 1000, Descricao = "Pinus" });
        }

        private static OperacaoProgramada Operacao(int codigo, string os, string descricao, string projeto, string talhao, SimNaoType mecanizado, int unidadeGestao)
        {
            // CodigoOS equals the operation code, so each operation forms its own OS group. All
            // share DataPrevista 05/03/2026, which the date search in the filter test matches.
            var op = new OperacaoProgramada
            {
                Codigo = codigo, CodigoOS = codigo, DescricaoOS = os, DescricaoOperacao = descricao, Atividade = "Colheita",
                Regiao = "R1", Projeto = projeto, Talhao = talhao, CodigoFornecedor = 100, CodigoUnidade = 1,
                CodigoUnidadeGestao = unidadeGestao, FlagMecanizado = mecanizado, TipAtividade = "V",
                ProducaoPrevista = 100, DataPrevista = new DateTime(2026, 3, 5), UsuarioResponsavel = "Rui"
            };
            new OperacaoProgramadaService().Salvar(op);
            return op;
        }

        /// <summary>Rows of tables the app reads through SQL only (no POCO).</summary>
        protected void InsereLinhas(params object[] entidades)
        {
            // Opens its own connection on the path the app's database uses.
            using (var conexao = new SQLiteConnection(ControleArquivoBanco.Instance.Path))
            {
                foreach (var entidade in entidades)
                {
                    // CreateTable leaves an existing table as it is, so several rows of one type
                    // can be passed in one call.
                    conexao.CreateTable(entidade.GetType());
                    conexao.Insert(entidade);
                }
            }
        }

        protected static string Json(object objeto)
        {
            // Serializes with the container's IMvxJsonConverter; the navigation parameters in the
            // tests are passed in this form.
            return Mvx.Resolve<IMvxJsonConverter>().SerializeObject(objeto);
        }

        protected static BoletimColheita Boletim(int? codigo)
        {
            return new BoletimColheitaService().BuscaPorCodigo(codigo);
        }

        /// <summary>Every harvest/stop row kept in the local database.</summary>
        protected static List<BoletimColheita> Boletins()
        {
            // Ordered by code, so Last() gives the row with the highest code.
            return new BoletimColheitaService().Listar().OrderBy(b => b.Codigo).ToList();
        }
    }
}

/*
 * Runs the core services and DAOs against a real SQLite file. Each test instance makes its own
 * temp folder and points the shared ControleArquivoBanco singleton at a colheita.sqlite path
 * inside it, so each test starts without that file. The tests cover Salvar inserting or updating
 * by code, bulletins and supplies being read and written back, and fronts and shifts being
 * filtered by the signed-in user's employee. The database controller and the user session are both
 * static, so Dispose clears the session and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>Core rules on a real SQLite file in a fresh temp folder.</summary>
    public class CoreDaoTests : IDisposable
    {
        /// <summary>
        /// Native controller used only to say where the database file lives; replacing the database
        /// overwrites that file with the given bytes.
        /// </summary>
        private class BancoTemporario : IControleArquivoBanco
        {
            public string Path { get; set; }

            public void SubstituiBancoDeDados(byte[] bancoSqlite)
            {
                File.WriteAllBytes(Path, bancoSqlite);
            }
        }

        /// <summary>
        /// The Guid in N format gives each test instance its own folder, because xUnit builds a new
        /// class instance for every test.
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "dratevik-core-" + Guid.NewGuid().ToString("N"));

        public CoreDaoTests()
        {
            Directory.CreateDirectory(_pasta);
            // The shared controller is pointed here before each test body, so the database path is
            // inside this test's folder.
            ControleArquivoBanco.Instance.ControleNativo = new BancoTemporario { Path = Path.Combine(_pasta, "colheita.sqlite") };
        }

        public void Dispose()
        {
            // The session is static, so it is cleared to keep a signed-in user out of the next
            // test; the recursive delete also removes the SQLite file.
            SessaoUsuario<Usuario>.Usuario = null;
            Directory.Delete(_pasta, true);
        }

        [Fact]
        public void Salvar_InsereQuandoNovoEAtualizaQuandoExiste()
        {
            var service = new TurnoService();
            service.Salvar(new Turno { Codigo = 1, Descricao = "Manhã", CodigoFornecedor = 5 });
            // A second save with code 1 must update the existing row and not add one. The listing
            // then holds two rows: 1 is Tarde and 2 is Noite.
            service.Salvar(new Turno { Codigo = 1, Descricao = "Tarde", CodigoFornecedor = 5 });
            service.Salvar(new Turno { Codigo = 2, Descricao = "Noite", CodigoFornecedor = 5 });

            var turnos = service.Listar().OrderBy(t => t.Codigo).ToList();
            Assert.Equal(new[] { "Tarde", "Noite" }, turnos.Select(t => t.Descricao));
        }

        [Fact]
        public void BoletimEInsumo_LidosEGravadosDeNovo_GuardamAReferenciaEAParadaDoMaterial()
        {
            var boletins = new BoletimColheitaDao();
            var codigo = boletins.Insere(new BoletimColheita { RefBoletimDispositivo = "D1" });
            // A bulletin loaded and written back unchanged must keep its device reference.
            boletins.Atualiza(boletins.BuscaPorCodigo(codigo));
            Assert.Equal("D1", boletins.BuscaPorCodigo(codigo).RefBoletimDispositivo);

            // A supply whose material is no longer in the orders' data keeps its stop code.
            var insumos = new BoletimInsumoService();
            // CodigoBoletimInsumoCol is read after Salvar, so saving has to put the generated key
            // into this same object.
            var insumo = new BoletimInsumo { CodigoBoletimColheita = 1, CodigoMaterial = 70, CodigoParadaMaterial = 90, QtdUtilizada = 2 };
            insumos.Salvar(insumo);
            // Saving the loaded supply a second time must not lose stop code 90.
            insumos.Salvar(insumos.BuscaPorCodigo(insumo.CodigoBoletimInsumoCol));
            Assert.Equal(90, insumos.BuscaPorCodigo(insumo.CodigoBoletimInsumoCol).CodigoParadaMaterial);
        }

        [Fact]
        public void FrentesETurnosDoUsuarioLogado_SaoOsDoFornecedorDoSeuFuncionario()
        {
            var frentes = new FrenteOperacaoService();
            frentes.Salvar(new FrenteOperacao { Codigo = 10, Descricao = "F10", CodigoFornecedor = 100 });
            frentes.Salvar(new FrenteOperacao { Codigo = 11, Descricao = "F11", CodigoFornecedor = 100 });
            frentes.Salvar(new FrenteOperacao { Codigo = 12, Descricao = "F12", CodigoFornecedor = 200 });
            var turnos = new TurnoService();
            turnos.Salvar(new Turno { Codigo = 1, Descricao = "T1", CodigoFornecedor = 100 });
            turnos.Salvar(new Turno { Codigo = 2, Descricao = "T2", CodigoFornecedor = 200 });
            // Employee 7 works on front 11, and front 11 belongs to supplier 100. That supplier
            // decides which fronts and shifts the user sees.
            new FuncionarioDao().Insere(new Funcionario { Codigo = 7, CodigoFrenteOperacao = 11, Nome = "Ana", DataInicio = DateTime.Today });

            SessaoUsuario<Usuario>.Usuario = new Usuario { Codigo = 1, CodigoFuncionario = 7 };
            // Fronts 10 and 11 share supplier 100 and front 12 (supplier 200) is left out. The
            // order is not assumed, hence the sort.
            Assert.Equal(new[] { 10, 11 }, frentes.ListaFrentesDoUsuarioLogado().Select(f => f.Codigo).OrderBy(c => c));
            Assert.Equal(new[] { 1 }, turnos.ListarTurnosDoUsuarioLogado().Select(t => t.Codigo));

            // Employee 99 was never inserted, so no supplier can be found and both lists come back
            // empty without throwing.
            SessaoUsuario<Usuario>.Usuario = new Usuario { Codigo = 2, CodigoFuncionario = 99 };
            Assert.Empty(frentes.ListaFrentesDoUsuarioLogado());
            Assert.Empty(turnos.ListarTurnosDoUsuarioLogado());
        }
    }
}

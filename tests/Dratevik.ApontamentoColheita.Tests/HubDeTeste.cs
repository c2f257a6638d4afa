/*
 * Writes a test hub to disk and starts it. A temp folder gets hub.json with two companies and
 * their users and orders, an empty package folder for the app, and dados.sql with the app's table
 * definitions plus the order rows. HubServer.Program.Inicia serves that folder on a port the
 * system picks. While the server runs, tests read or rewrite hub.json through Dados and
 * AlteraDados and read posted logs back through Recebidos.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.MobileFramework.Droid.Util;
using Microsoft.AspNetCore.Builder;
using SQLite;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>
    /// The hub replacement (stubs/HubServer) on 127.0.0.1 at a free port, over a data folder written here:
    /// company 1 (key CHAVE-1, releases new devices) with users ana/1234 (leader) and bruno/4321 and orders 101
    /// (operation 1001) and 102 (operation 1002); company 2 holds new devices and has order 201 (operation 2001).
    /// Url is what the settings screen takes as UrlHub.
    /// </summary>
    public sealed class HubDeTeste : IDisposable
    {
        /// <summary>
        /// Name of the app's folder under pacotes, where tests drop update packages.
        /// </summary>
        public const string NamespaceApp = "com.dratevik.apontamentocolheita";
        private readonly WebApplication _servidor;

        public string Pasta { get; }
        public string Url { get; }

        public HubDeTeste()
        {
            Pasta = Path.Combine(Path.GetTempPath(), "dratevik-hub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Pasta, "pacotes", NamespaceApp));
            // User passwords are written already encrypted with the app's default provider, the
            // form the hub's user table holds.
            var cripto = new CriptografiaAndroid();
            // In the $$ raw string, single braces are literal JSON and only double braces
            // interpolate.
            File.WriteAllText(Path.Combine(Pasta, "hub.json"), $$"""
                { "empresas": [
                    { "codigo": 1, "chaveRegistro": "CHAVE-1", "logo": "AAEC", "grupos": [ "COL_ApontamentoBoletim" ], "liberaNovosDispositivos": true },
                    { "codigo": 2, "chaveRegistro": "CHAVE-2", "logo": "", "grupos": [ "COL_ApontamentoBoletim" ], "liberaNovosDispositivos": false } ],
                  "dispositivos": [],
                  "usuarios": [
                    { "empresa": 1, "CD_USUARIO": 1, "CD_FUNCIONARIO": 50, "DCR_USUARIO": "Ana", "DCR_LOGIN": "ana", "DCR_SENHA": "{{cripto.Criptografa("1234")}}", "DCR_EMAIL": "pt-BR", "FLAG_LIDER": "S", "FLAG_CONFIG": "S" },
                    { "empresa": 1, "CD_USUARIO": 2, "CD_FUNCIONARIO": 51, "DCR_USUARIO": "Bruno", "DCR_LOGIN": "bruno", "DCR_SENHA": "{{cripto.Criptografa("4321")}}", "DCR_EMAIL": "pt-BR", "FLAG_LIDER": "N", "FLAG_CONFIG": "N" } ],
                  "ordensServico": [
                    { "empresa": 1, "cdOrdemServ": 101, "dcrOrdemServ": "Corte", "dtRefOrdemServ": "2026-12-01T00:00:00" },
                    { "empresa": 1, "cdOrdemServ": 102, "dcrOrdemServ": "Baldeio", "dtRefOrdemServ": "2026-12-02T00:00:00" },
                    { "empresa": 2, "cdOrdemServ": 201, "dcrOrdemServ": "Outra" } ] }
                """);

            // The app's tables, as its entities create them, and the rows of every order.
            string banco = Path.Combine(Pasta, "esquema.sqlite");
            // A throwaway SQLite file lets sqlite-net create a table for every type marked
            // [Table], so the real CREATE statements can be read back.
            using (var conexao = new SQLiteConnection(banco))
            {
                foreach (var tipo in typeof(UsuarioEntity).Assembly.GetTypes().Where(t => t.GetCustomAttribute<TableAttribute>() != null))
                    conexao.CreateTable(tipo);
                // sqlite_sequence is SQLite's own bookkeeping table and cannot be created by a
                // script, so it is excluded.
                var tabelas = conexao.QueryScalars<string>("SELECT sql FROM sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence'");
                // The statements are joined with semicolons. The appended text starts with one to
                // close the last CREATE, and then adds the operation rows for orders 101, 102 and
                // 201.
                File.WriteAllText(Path.Combine(Pasta, "dados.sql"), string.Join(";\n", tabelas) + """
                    ;
                    INSERT INTO PLA_OPERACAO_PROGRAMADA_COL (CD_OPERACAO_PROGRAMADA_COL, CD_ORDEM_SERVICO, DCR_OPERACAO, ID_REGIAO, ID_PROJETO, CD_TALHAO, CD_FORNECEDOR, CD_UNIDADE_GESTAO, FLAG_MECANIZADO, TIP_ATIVIDADE, DATA_PREVISTA)
                      VALUES (1001, 101, 'Corte', 'Sul', 'P1', 'T1', 100, 10, 'S', 'A', '2026-12-01 00:00:00'), (1002, 102, 'Baldeio', 'Sul', 'P1', 'T2', 100, 10, 'S', 'V', '2026-12-02 00:00:00'),
                        (2001, 201, 'Outra', 'Norte', 'P9', 'T9', 100, 10, 'S', 'A', '2026-12-03 00:00:00');
                    INSERT INTO CFG_PRODUTO VALUES (1, 1001, 'Tora curta'), (2, 1002, 'Tora longa'), (3, 2001, 'Tora');
                    INSERT INTO CFG_ASSOC_USUARIO_UNID_GESTAO VALUES (1, 1, 10);
                    """);
            }
            // Only the SQL text is needed, so the temporary database is deleted.
            File.Delete(banco);

            // Port 0 lets the system pick a free port, and Url is read back from the address the
            // server bound.
            _servidor = HubServer.Program.Inicia(0, Pasta);
            Url = _servidor.Urls.First();
        }

        /// <summary>The posted logs as the hub keeps them.</summary>
        public XElement[] Recebidos()
        {
            string arquivo = Path.Combine(Pasta, "recebidos", "boletins.xml");
            // No file yet means nothing has been posted, which gives an empty array.
            return File.Exists(arquivo) ? XElement.Load(arquivo).Elements().ToArray() : new XElement[0];
        }

        /// <summary>
        /// Parses hub.json again on every call, so it shows changes the server made, such as
        /// registered devices.
        /// </summary>
        public JsonNode Dados() => JsonNode.Parse(File.ReadAllText(Path.Combine(Pasta, "hub.json")));

        /// <summary>
        /// Read, modify and write of hub.json. Tests rely on the running hub seeing the rewritten
        /// file on its next request.
        /// </summary>
        public void AlteraDados(Action<JsonNode> alteracao)
        {
            var dados = Dados();
            alteracao(dados);
            File.WriteAllText(Path.Combine(Pasta, "hub.json"), dados.ToJsonString());
        }

        public void Dispose()
        {
            // Blocks until the server has stopped.
            _servidor.StopAsync().Wait();
        }
    }
}

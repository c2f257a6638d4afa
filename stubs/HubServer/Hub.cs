// Stand-in for the hub server's own work (see Program): answers the operations of the app's proxy WS_DratevikHub
// (Sync, RegisterDevice, GetLatestAPKVersion, GetAPKVersion; namespace http://webservice.example/) from one data folder:
//   hub.json      companies (code, registration key, logo, device groups, whether new devices are released at once),
//                 devices, users (the SEG_USUARIO fields, DCR_SENHA as the app's ICriptografia encrypts it) and
//                 service orders (the ordServCol fields), each user and order tagged with its company
//   dados.sql     the tables the app reads, with the rows of every order; run into a fresh SQLite file per download,
//                 which then keeps only the chosen orders' rows
//   pacotes/<appNamespace>/<version>.apk   app packages; the newest is the highest version number
//   recebidos/boletins.xml                 the logs the devices posted (written here)
// Refusals are SOAP faults whose text is the message key the app looks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using SQLite;

namespace HubServer
{
    public class HubException : Exception
    {
        public HubException(string mensagem) : base(mensagem) { }
    }

    public class Hub
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://webservice.example/";
        private const string NaoLiberado = "sys.alert.dispositivo.nao.liberado";

        private readonly string _pasta;
        private readonly object _trava = new object();

        public Hub(string pasta)
        {
            _pasta = pasta;
        }

        public (int, string) Atende(XDocument envelope)
        {
            var chamada = envelope.Root.Element(Soap + "Body").Elements().First();
            string operacao = chamada.Name.LocalName;
            string P(string nome) => (string)chamada.Element(Ns + nome);
            try
            {
                object resultado;
                lock (_trava)
                {
                    resultado = operacao switch
                    {
                        "Sync" => Sincroniza(XElement.Parse(P("xmlData"))),
                        "RegisterDevice" => RegistraDispositivo(P("deviceName"), P("serialNumber"), (int)chamada.Element(Ns + "companyCode"), P("deviceGroup"), P("appVersion")),
                        "GetLatestAPKVersion" => new XElement(Ns + "numVersao", UltimaVersao(P("appNamespace"), P("companyCode"))),
                        "GetAPKVersion" => Convert.ToBase64String(Pacote(P("appNamespace"), P("companyCode"), P("versionNumber"))),
                        _ => throw new HubException("Operação desconhecida: " + operacao)
                    };
                }
                return (200, Envelope(new XElement(Ns + operacao + "Response", new XElement(Ns + operacao + "Result", resultado))));
            }
            catch (HubException ex)
            {
                return (500, Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message))));
            }
        }

        private static string Envelope(XElement corpo)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", corpo)).ToString();
        }

        #region [ Dispositivos ]

        private XElement RegistraDispositivo(string nome, string id, int codigoEmpresa, string grupo, string versao)
        {
            var dados = Le();
            var empresa = Empresa(dados, codigoEmpresa);
            if (!empresa["grupos"].AsArray().Any(g => (string)g == grupo))
                throw new HubException("#sys.alert.dispositivo.sem.grupo.dispositivo");

            var dispositivo = Dispositivo(dados, id, codigoEmpresa);
            if (dispositivo == null)
            {
                dispositivo = new JsonObject { ["id"] = id, ["empresa"] = codigoEmpresa, ["grupo"] = grupo, ["liberado"] = (bool)empresa["liberaNovosDispositivos"] };
                dados["dispositivos"].AsArray().Add(dispositivo);
            }
            dispositivo["nome"] = nome;
            dispositivo["versao"] = versao;
            Grava(dados);
            return new XElement("Device", new XElement("regKeyERP", (string)empresa["chaveRegistro"]), new XElement("LogoCompany", (string)empresa["logo"]));
        }

        private static JsonNode Empresa(JsonNode dados, int codigo)
        {
            return dados["empresas"].AsArray().FirstOrDefault(e => (int)e["codigo"] == codigo) ?? throw new HubException("sys.alert.empresa.nao.cadastrada");
        }

        private static JsonNode Dispositivo(JsonNode dados, string id, int empresa)
        {
            return dados["dispositivos"].AsArray().FirstOrDefault(d => (string)d["id"] == id && (int)d["empresa"] == empresa);
        }

        #endregion

        #region [ Sync: requisicoes do app por Action ]

        private string Sincroniza(XElement requisicao)
        {
            string V(string nome) => (string)requisicao.Element(nome);
            var dados = Le();
            int codigoEmpresa = (int)requisicao.Element("CompanyCode");
            var dispositivo = Dispositivo(dados, V("SerialNumber"), codigoEmpresa);
            if (dispositivo == null || !(bool)dispositivo["liberado"])
                throw new HubException(NaoLiberado);

            var empresa = Empresa(dados, codigoEmpresa);
            var usuarios = DaEmpresa(dados["usuarios"], codigoEmpresa);
            string acao = V("Action");
            if (acao == "getUserDataCol")
            {
                if (V("RegisterKey") != (string)empresa["chaveRegistro"])
                    throw new HubException("sys.alert.chave.registro.invalida");
                return new XElement("DadosUsuarioResp", usuarios.Select(u => ComoXml("SEG_USUARIO", u))).ToString();
            }

            if (!usuarios.Any(u => (int)u["CD_USUARIO"] == (int)requisicao.Element("UserCode")))
                throw new HubException("sys.alert.usuario.nao.cadastrado");
            var ordens = DaEmpresa(dados["ordensServico"], codigoEmpresa);
            switch (acao)
            {
                case "ordemServicoCol":
                    return new XElement("docElement", ordens.Select(o => ComoXml("ordServCol", o))).ToString();
                case "gerarBancoOsCol":
                    var codigos = V("OSCode").Split(',').Select(int.Parse).Where(c => ordens.Any(o => (int)o["cdOrdemServ"] == c)).ToList();
                    return new XElement(Ns + "gerarBancoOsColResponse", new XElement(Ns + "gerarBancoOsColResult", Convert.ToBase64String(GeraBanco(codigos)))).ToString();
                case "postBoletimCol":
                    return RecebeBoletins(requisicao).ToString();
            }
            throw new HubException("Ação desconhecida: " + acao);
        }

        private static List<JsonNode> DaEmpresa(JsonNode lista, int empresa)
        {
            return lista.AsArray().Where(n => (int)n["empresa"] == empresa).ToList();
        }

        private static XElement ComoXml(string nome, JsonNode objeto)
        {
            return new XElement(nome, objeto.AsObject().Where(p => p.Key != "empresa" && p.Value != null).Select(p => new XElement(p.Key, p.Value.ToString())));
        }

        /// <summary>
        /// Runs dados.sql into a new SQLite file and keeps the rows of the given orders: tables with CD_ORDEM_SERVICO
        /// by order first, then tables with CD_OPERACAO_PROGRAMADA_COL by the operations left; the others whole.
        /// </summary>
        private byte[] GeraBanco(List<int> ordens)
        {
            string arquivo = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid().ToString("N") + ".sqlite");
            try
            {
                using (var conexao = new SQLiteConnection(arquivo))
                {
                    if (SQLitePCL.raw.sqlite3_exec(conexao.Handle, File.ReadAllText(Path.Combine(_pasta, "dados.sql"))) != SQLitePCL.raw.SQLITE_OK)
                        throw new HubException(SQLitePCL.raw.sqlite3_errmsg(conexao.Handle).utf8_to_string());

                    string marcadores = string.Join(",", ordens.Select(o => "?"));
                    foreach (var tabela in conexao.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'")
                        .OrderBy(t => !conexao.GetTableInfo(t).Any(c => c.Name == "CD_ORDEM_SERVICO")))
                    {
                        var colunas = conexao.GetTableInfo(tabela).Select(c => c.Name).ToList();
                        if (colunas.Contains("CD_ORDEM_SERVICO"))
                            conexao.Execute($"DELETE FROM {tabela} WHERE CD_ORDEM_SERVICO NOT IN ({marcadores})", ordens.Cast<object>().ToArray());
                        else if (colunas.Contains("CD_OPERACAO_PROGRAMADA_COL"))
                            conexao.Execute($"DELETE FROM {tabela} WHERE CD_OPERACAO_PROGRAMADA_COL NOT IN (SELECT CD_OPERACAO_PROGRAMADA_COL FROM PLA_OPERACAO_PROGRAMADA_COL)");
                    }
                }
                return File.ReadAllBytes(arquivo);
            }
            finally
            {
                File.Delete(arquivo);
            }
        }

        private XElement RecebeBoletins(XElement requisicao)
        {
            string arquivo = Path.Combine(_pasta, "recebidos", "boletins.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
            var recebidos = File.Exists(arquivo) ? XElement.Load(arquivo) : new XElement("recebidos");
            var boletins = requisicao.Elements("CTL_IMPORT_COLHEITA").ToList();
            foreach (var boletim in boletins)
            {
                recebidos.Add(new XElement(boletim.Name, new XAttribute("dispositivo", (string)requisicao.Element("SerialNumber")),
                    new XAttribute("usuario", (string)requisicao.Element("UserCode")), boletim.Elements()));
            }
            recebidos.Save(arquivo);
            return new XElement("DsRetorno", new XElement("QtdBoletins", boletins.Count));
        }

        #endregion

        #region [ Pacotes do app ]

        private int UltimaVersao(string appNamespace, string codigoEmpresa)
        {
            string pasta = PastaPacotes(appNamespace, codigoEmpresa);
            return !Directory.Exists(pasta) ? 0 : Directory.GetFiles(pasta, "*.apk")
                .Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out int versao) ? versao : 0).DefaultIfEmpty(0).Max();
        }

        private byte[] Pacote(string appNamespace, string codigoEmpresa, string versao)
        {
            string arquivo = Path.Combine(PastaPacotes(appNamespace, codigoEmpresa), versao + ".apk");
            if (!int.TryParse(versao, out _) || !File.Exists(arquivo))
                throw new HubException("sys.alert.versao.nao.encontrada");

            using (var saida = new MemoryStream())
            {
                using (var gzip = new GZipStream(saida, CompressionMode.Compress))
                {
                    gzip.Write(File.ReadAllBytes(arquivo));
                }
                return saida.ToArray();
            }
        }

        private string PastaPacotes(string appNamespace, string codigoEmpresa)
        {
            Empresa(Le(), int.Parse(codigoEmpresa));
            return Path.Combine(_pasta, "pacotes", Path.GetFileName(appNamespace));
        }

        #endregion

        private JsonNode Le()
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(_pasta, "hub.json")));
        }

        private void Grava(JsonNode dados)
        {
            File.WriteAllText(Path.Combine(_pasta, "hub.json"), dados.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }
}

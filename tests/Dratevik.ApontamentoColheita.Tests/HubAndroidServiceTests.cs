using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Droid.Service;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Platform;
using SQLite;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>HubAndroidService against the hub replacement: request and answer mapping, refusals, failures.</summary>
    public class HubAndroidServiceTests : IDisposable
    {
        private readonly HubDeTeste _hub = new HubDeTeste();

        public void Dispose() => _hub.Dispose();

        /// <summary>The app on its login screen, the device registered with company 1 and user 1 signed in.</summary>
        private HubAndroidService Registrado()
        {
            Aplicativo.IniciaNoLogin(_hub.Url);
            var armazenamento = Mvx.Resolve<IArmazenamentoConfiguracao>();
            armazenamento.SalvaConfiguracao(new HubAndroidService().RegistraDispositivo(armazenamento.GetConfiguracao(), "COL_ApontamentoBoletim"));
            SessaoUsuario<Usuario>.Usuario = new Usuario { Codigo = 1 };
            return new HubAndroidService();
        }

        [Fact]
        public void RegistraDispositivoGuardaChaveELogoOuRecusaOQueOHubRetem()
        {
            Aplicativo.IniciaNoLogin(_hub.Url);
            var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();

            configuracao = new HubAndroidService().RegistraDispositivo(configuracao, "COL_ApontamentoBoletim");

            Assert.Equal("CHAVE-1", configuracao.ChaveRegistro);
            Assert.Equal("AAEC", configuracao.LogoDaEmpresa);
            Assert.EndsWith("_COL_ApontamentoBoletim", configuracao.IdDispositivo);
            Assert.Equal(configuracao.IdDispositivo, (string)_hub.Dados()["dispositivos"][0]["id"]);

            configuracao.CodigoEmpresa = 2;
            var recusa = Assert.ThrowsAny<Exception>(() => new HubAndroidService().RegistraDispositivo(configuracao, "COL_ApontamentoBoletim"));
            Assert.Contains("sys.alert.dispositivo.nao.liberado", recusa.Message);
            Assert.IsNotType<WebException>(recusa);
        }

        [Fact]
        public void LeUsuariosOrdensEBancoDasOrdensEscolhidas()
        {
            var servico = Registrado();

            var usuarios = servico.GetUsuarios();
            Assert.Equal(new[] { "ana", "bruno" }, usuarios.Select(u => u.Login));
            Assert.Equal(new CriptografiaAndroid().Criptografa("1234"), usuarios[0].Senha);
            Assert.True(usuarios[0].IsLider);
            Assert.False(usuarios[1].IsLider);

            var ordens = servico.ListaOrdensServicoParaSelecao();
            Assert.Equal(new[] { 101, 102 }, ordens.Select(o => o.Codigo));
            Assert.Equal(new DateTime(2026, 12, 2), ordens[1].DataReferencia);

            var arquivo = Path.Combine(_hub.Pasta, "baixado.sqlite");
            File.WriteAllBytes(arquivo, Convert.FromBase64String(servico.BaixaBancoDeDados(new List<OrdemServico> { ordens[1] })));
            using (var banco = new SQLiteConnection(arquivo))
            {
                Assert.Equal(1002, banco.Table<OperacaoProgramadaEntity>().Single().Codigo);
                Assert.Equal("Tora longa", banco.Table<ProdutoEntity>().Single().Descricao);
                Assert.Equal(0, banco.Table<UsuarioEntity>().Count());
            }
        }

        [Fact]
        public void UploadEntregaOsBoletinsAoHub()
        {
            var servico = Registrado();

            servico.UploadBoletimColheita(new List<BoletimColheita>
            {
                new BoletimColheita { RefBoletimDispositivo = "REF-1", CodigoOperacaoProgramadaCol = 1001, QtdProducao = 12 },
                new BoletimColheita { RefBoletimDispositivo = "REF-2", CodigoOperacaoProgramadaCol = 1002 }
            });

            var recebidos = _hub.Recebidos();
            Assert.Equal(new[] { "REF-1", "REF-2" }, recebidos.Select(b => (string)b.Element("REF_BOLETIM_DISPOSITIVO")));
            Assert.Equal("12", (string)recebidos[0].Element("QTD_PRODUCAO"));
            Assert.Equal("1", (string)recebidos[0].Attribute("usuario"));
        }

        [Fact]
        public void RecusaDoHubTrazAMensagemEFalhaDeRedeEWebException()
        {
            var servico = Registrado();
            var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();

            _hub.AlteraDados(dados => dados["dispositivos"][0]["liberado"] = false);
            var recusa = Assert.ThrowsAny<Exception>(() => servico.ListaOrdensServicoParaSelecao());
            Assert.IsNotType<WebException>(recusa);
            Assert.Contains("sys.alert.dispositivo.nao.liberado", recusa.Message);

            configuracao.ChaveRegistro = "OUTRA";
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(configuracao);
            _hub.AlteraDados(dados => dados["dispositivos"][0]["liberado"] = true);
            Assert.Contains("sys.alert.chave.registro.invalida", Assert.ThrowsAny<Exception>(() => new HubAndroidService().GetUsuarios()).Message);

            configuracao.UrlHub = _hub.Url + "/outro";
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(configuracao);
            Assert.Contains("404", Assert.Throws<WebException>(() => new HubAndroidService().ListaOrdensServicoParaSelecao()).Message);

            _hub.Dispose();
            configuracao.UrlHub = _hub.Url;
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(configuracao);
            Assert.Equal(WebExceptionStatus.ConnectFailure, Assert.Throws<WebException>(() => new HubAndroidService().ListaOrdensServicoParaSelecao()).Status);
        }
    }
}

/*
 * Drives HubAndroidService against the test hub to tell hub refusals apart from transport
 * failures. Refusals arrive as non-WebException exceptions carrying the hub's message key, while a
 * wrong path or a stopped server surfaces as WebException. Each step changes either the hub's JSON
 * data or the saved configuration and then builds a new service, so every call runs on the current
 * settings.
 */
using System;
using System.Net;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Droid.Service;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Platform;
using Xunit;

namespace Dratevik.ApontamentoColheita.Tests
{
    /// <summary>HubAndroidService against the hub replacement: refusals and network failures.</summary>
    public class HubAndroidServiceTests : IDisposable
    {
        /// <summary>
        /// One hub per test instance; Dispose stops it.
        /// </summary>
        private readonly HubDeTeste _hub = new HubDeTeste();

        public void Dispose() => _hub.Dispose();

        /// <summary>The app on its login screen, the device registered with company 1 and user 1 signed in.</summary>
        private HubAndroidService Registrado()
        {
            Aplicativo.IniciaNoLogin(_hub.Url);
            var armazenamento = Mvx.Resolve<IArmazenamentoConfiguracao>();
            // RegistraDispositivo returns the configuration with the registration filled in, and
            // saving it lets later calls carry the device's registration.
            armazenamento.SalvaConfiguracao(new HubAndroidService().RegistraDispositivo(armazenamento.GetConfiguracao(), "COL_ApontamentoBoletim"));
            SessaoUsuario<Usuario>.Usuario = new Usuario { Codigo = 1 };
            return new HubAndroidService();
        }

        [Fact]
        public void RecusaDoHubTrazAMensagemEFalhaDeRedeEWebException()
        {
            var servico = Registrado();
            var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();

            // Device 0 is the one registered above. Withdrawing its release makes the hub refuse
            // the next call with a message, not a transport error.
            _hub.AlteraDados(dados => dados["dispositivos"][0]["liberado"] = false);
            var recusa = Assert.ThrowsAny<Exception>(() => servico.ListaOrdensServicoParaSelecao());
            Assert.IsNotType<WebException>(recusa);
            Assert.Contains("sys.alert.dispositivo.nao.liberado", recusa.Message);

            // The device is released again while the registry key is wrong, so this refusal can
            // only come from the key check.
            configuracao.ChaveRegistro = "OUTRA";
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(configuracao);
            _hub.AlteraDados(dados => dados["dispositivos"][0]["liberado"] = true);
            Assert.Contains("sys.alert.chave.registro.invalida", Assert.ThrowsAny<Exception>(() => new HubAndroidService().GetUsuarios()).Message);

            // A path the hub does not serve gives HTTP 404, which reaches the caller as
            // WebException.
            configuracao.UrlHub = _hub.Url + "/outro";
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(configuracao);
            Assert.Contains("404", Assert.Throws<WebException>(() => new HubAndroidService().ListaOrdensServicoParaSelecao()).Message);

            // Stopping the server makes the same URL refuse connections, so the status is
            // ConnectFailure and not an HTTP error.
            _hub.Dispose();
            configuracao.UrlHub = _hub.Url;
            Mvx.Resolve<IArmazenamentoConfiguracao>().SalvaConfiguracao(configuracao);
            Assert.Equal(WebExceptionStatus.ConnectFailure, Assert.Throws<WebException>(() => new HubAndroidService().ListaOrdensServicoParaSelecao()).Status);
        }
    }
}

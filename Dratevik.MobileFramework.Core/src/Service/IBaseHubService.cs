using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.MobileFramework.Core.Service
{
    public interface IBaseHubService
    {
        /// <summary>
        /// Returns the settings as registered, possibly with fields filled in by the hub.
        /// </summary>
        Configuracao RegistraDispositivo(Configuracao configuracao, string groupDeviceId);

        /// <summary>
        /// Returns the raw package bytes for the namespace.
        /// </summary>
        byte[] BaixaAtualizacaoDoAplicativo(string appNamespace);
    }
}

/*
 * Loads and saves the device's Configuracao settings as a whole object.
 */
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;

namespace Dratevik.MobileFramework.Core.Util
{
    public interface IArmazenamentoConfiguracao
    {
        Configuracao GetConfiguracao();

        void SalvaConfiguracao(Configuracao configuracao);
    }
}

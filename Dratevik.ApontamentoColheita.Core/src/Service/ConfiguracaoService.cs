/*
 * Registers a device configuration with a remote hub and stores it locally when it is accepted,
 * using services resolved from the MvvmCross container.
 */
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using MvvmCross.Platform;
using System;
using Dratevik.MobileFramework.Core.Util;
using Plugin.Connectivity;

namespace Dratevik.ApontamentoColheita.Core.Service
{
    public class ConfiguracaoService
    {
        public bool Validar(Configuracao configuracao)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var hubService = Mvx.Resolve<IHubService>();
                // The configuration returned by the hub replaces the one passed in. Only a valid
                // result is saved and reported as true.
                configuracao = hubService.RegistraDispositivo(configuracao, "COL_ApontamentoBoletim");

                if (configuracao.IsValid())
                {
                    var configArmazenamento = Mvx.Resolve<IArmazenamentoConfiguracao>();
                    configArmazenamento.SalvaConfiguracao(configuracao);
                    return true;
                }

                return false;
            }
            else
            {
                // When offline, it throws with the localized message instead of returning false.
                throw new Exception(AppResource.mensagemInternetIndisponível);
            }
        }
    }
}

/*
 * Talks to the hub's SOAP web service to register the device and download app packages. The client
 * in _webService is created once and then set to the hub URL and timeout from a Configuracao. That
 * Configuracao is either passed in or read through the IArmazenamentoConfiguracao resolved from
 * MvvmCross. RegistraDispositivo builds the device id, registers it and copies the reply into the
 * configuration. BaixaAtualizacaoDoAplicativo asks for the newest package version and downloads
 * its bytes.
 */
using System;
using System.Xml;
using Android.Content;
using Android.Telephony;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Service;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Droid.WsDratevikHub;
using MvvmCross.Platform;
using Plugin.DeviceInfo;

namespace Dratevik.MobileFramework.Droid.Service
{
    public class BaseHubAndroidService : IBaseHubService
    {
        protected WS_DratevikHub _webService;

        /// <summary>
        /// GetConfiguracao returns null until a configuration has been saved, so this overload
        /// needs one stored first.
        /// </summary>
        protected virtual void InicializaWebService()
        {
            var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();
            InicializaWebService(configuracao);
        }

        protected virtual void InicializaWebService(Configuracao configuracao)
        {
            // TimeoutHub is in seconds and defaults to 180. The client expects milliseconds, so 60
            // becomes 60000.
            var timeoutHub = !configuracao.TimeoutHub.HasValue ? 180 : configuracao.TimeoutHub.Value;

            if (_webService == null)
            {
                _webService = new WS_DratevikHub();
            }

            _webService.Url = $"{configuracao.UrlHub}/ws_inflorhub/ws_inflorhub.asmx";
            _webService.Timeout = timeoutHub * 1000;
        }

        public virtual Configuracao RegistraDispositivo(Configuracao configuracao, string grupoDeDispositivo)
        {
            // A null TimeoutHub fails this comparison and stays null; InicializaWebService then
            // uses 180 seconds anyway.
            if (configuracao.TimeoutHub <= 0) configuracao.TimeoutHub = 180;

            InicializaWebService(configuracao);

            Context context = Android.App.Application.Context;

            var nomeDispositivo = configuracao.NomeDispositivo;
            var codigoEmpresa = configuracao.CodigoEmpresa ?? 0;
            var versao = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

            string idDispositivo = string.Empty;

            // The id is the reported device id, or the build serial when none is reported, joined
            // to the group with an underscore. It is stored on the configuration before the call.
            if (CrossDeviceInfo.Current.Id == null)
            {
                idDispositivo = Android.OS.Build.Serial + "_" + grupoDeDispositivo;                
            }
            else
            {
                idDispositivo = CrossDeviceInfo.Current.Id + "_" + grupoDeDispositivo;
                
            }

            configuracao.IdDispositivo = idDispositivo;
            
            var xmlNode = _webService.RegisterDevice(nomeDispositivo, idDispositivo, codigoEmpresa, grupoDeDispositivo, versao);

            return LeDadosDeRespostaDoXmlDeValidacaoDeDispositivo(xmlNode, configuracao);
        }

        protected Configuracao LeDadosDeRespostaDoXmlDeValidacaoDeDispositivo(XmlNode xmlNode, Configuracao configuracao)
        {
            try
            {
                // A missing regKeyERP or LogoCompany element makes the indexer return null, so
                // this read throws; the error is logged and thrown again.
                configuracao.ChaveRegistro = xmlNode["regKeyERP"].InnerText;
                configuracao.LogoDaEmpresa = xmlNode["LogoCompany"].InnerText;

                return configuracao;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine(ex.Message);
                throw ex;
            }
        }

        public byte[] BaixaAtualizacaoDoAplicativo(string appNamespace)
        {
            // The client is created only on first use here. Later calls keep its URL and timeout
            // even if the stored configuration has changed.
            if (_webService == null) InicializaWebService();
            try
            {
                var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();

                var retornoWs = _webService.GetLatestAPKVersion(appNamespace, configuracao.CodigoEmpresa.ToString());

                // A version of zero or less means the hub has no package. That hub error is the
                // only exception let through; other failures are logged and end in a null result.
                if(retornoWs.numVersao > 0)
                {
                    return _webService.GetAPKVersion(appNamespace, configuracao.CodigoEmpresa.ToString(), retornoWs.numVersao + string.Empty);
                }
                else
                {
                    throw new Exception(Android.App.Application.Context.GetText(Resource.String.mensagemErroDownloadHubApk));
                }

            }
            catch (Exception ex)
            {
                if (ex.Message.Contains(Android.App.Application.Context.GetText(Resource.String.mensagemErroDownloadHubApk)))
                {
                    throw;
                }
                else
                    Console.WriteLine(ex.Message);
            }

            return null;
        }
    }
}

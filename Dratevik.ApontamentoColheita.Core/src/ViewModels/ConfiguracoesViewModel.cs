/*
 * Validates the device against the configured server. When validation succeeds, it downloads the
 * user table, clears any session user and sends the app back to login. The configuration comes
 * from IArmazenamentoConfiguracao, or is a new Configuracao when none is returned. Carregamento
 * and RedirecionaParaLogin are not set here, so the view must assign them before ValidarCommand
 * runs, because both are called without a null check. Every path after Carregamento.Inicia ends
 * with Carregamento.Finaliza, so the loading screen is closed.
 */
using MvvmCross.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MvvmCross.Platform;
using System;
using System.Net;
using System.Threading.Tasks;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    public class ConfiguracoesViewModel : MvxViewModel
    {
        ConfiguracaoService _configuracaoService;

        Configuracao _configuracao;

        public IDialogAlerta DialogAlerta { get; set; }

        public ICarregamento Carregamento { get; set; }

        public Action RedirecionaParaLogin { get; set; }

        public Configuracao Configuracao
        {
            get { return _configuracao; }
            set
            {
                _configuracao = value;
                RaisePropertyChanged(() => Configuracao);
            }
        }

        public ConfiguracoesViewModel() : base()
        {
            DialogAlerta = Mvx.Resolve<IDialogAlerta>();
            var configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();

            // A null result falls back to a new Configuracao, so the bindings always have an
            // object to edit.
            if (configuracao == null)
            {
                Configuracao = new Configuracao();
            }
            else
            {
                Configuracao = configuracao;
            }

            _configuracaoService = new ConfiguracaoService();
        }

        IMvxCommand _validarCommand;

        public IMvxCommand ValidarCommand
        {
            get
            {
                if (_validarCommand == null)
                {
                    _validarCommand = new MvxCommand(ExecuteValidarCommand);
                }

                return _validarCommand;
            }
        }

        async void ExecuteValidarCommand()
        {
            bool isValidado = false;

            Carregamento.Inicia(AppResource.tituloAguarde, AppResource.mensagemCarregando);

            // An exception shows its own message and ends here, so no second failure dialog covers it.
            try
            {
                // Valida o device
                await Task.Run(() =>
                {
                    // The worker thread writes the result to the captured local, and this method
                    // reads it after the await.
                    isValidado = _configuracaoService.Validar(Configuracao);
                });
            }
            catch (WebException wex)
            {
                // The error kind is told apart only by the message text. A 404 or a failed name
                // resolution maps to the URL-not-found message, and anything else maps to the
                // generic validation failure.
                if (wex.Message.Contains("404") || wex.Message.Contains("NameResolutionFailure"))
                {
                    DialogAlerta.Abre(AppResource.mensagemErroUrlNaoEncontrada);
                }
                else
                {
                    DialogAlerta.Abre(AppResource.mensagemErroFalhaAoValidarDispositivo);
                }
                Carregamento.Finaliza();
                return;
            }
            catch (Exception ex)
            {
                // A response rejected for its content type is reported as the server being
                // unavailable.
                if (ex.Message.Contains("Not supported Content-Type"))
                {
					DialogAlerta.Abre(AppResource.mensagemServidorIndisponivel);
                }
                else
                {
					DialogAlerta.Abre(AppResource.mensagemErroFalhaAoValidarDispositivo);
				}
                Carregamento.Finaliza();
                return;
            }

			if (isValidado)
			{
				// Download failures still end at login, once their message is dismissed.
				try
				{
					var usuarioService = new UsuarioService();

					await Task.Run(() =>
					{
						usuarioService.BaixaTabelaDeUsuarios();

						// The session user is cleared only after the download succeeds, so a
						// failed download leaves it in place here. For the device-authorization
						// errors, the dialog callback below clears it instead.
						if (SessaoUsuario<Usuario>.Usuario != null)
						{
							SessaoUsuario<Usuario>.Usuario = null;
						}
					});

					RedirecionaParaLogin();
				}
				catch (Exception ex)
				{
					// These two server alert keys show the authorize-device instruction. Only
					// after that dialog is closed is the session user cleared and login shown.
					if (ex.Message.Contains("#sys.alert.dispositivo.sem.grupo.dispositivo") || ex.Message.Contains("sys.alert.dispositivo.nao.liberado"))
					{
						DialogAlerta.Abre(AppResource.tituloAtencao, AppResource.mensagemAutorizeDispositivo, () => 
						{
							if (SessaoUsuario<Usuario>.Usuario != null)
							{
								SessaoUsuario<Usuario>.Usuario = null;
							}

							RedirecionaParaLogin();
						});
					}
					else
					{
						// Any other error shows the raw exception message and redirects to login
						// when dismissed, without clearing the session user.
						DialogAlerta.Abre(AppResource.tituloAtencao, ex.Message, () => RedirecionaParaLogin());
					}
				}
				finally
				{
					Carregamento?.Finaliza();
				}
			}
			else
			{
				// Validar returned false without throwing, which gets the same generic failure
				// message as an unrecognized WebException.
				DialogAlerta.Abre(AppResource.mensagemErroFalhaAoValidarDispositivo);
				Carregamento.Finaliza();
			}
		}

        IMvxCommand _urlClickCommand;

        public IMvxCommand UrlClickCommand
        {
            get
            {
                if (_urlClickCommand == null)
                {
                    _urlClickCommand = new MvxCommand(ExecuteUrlClickCommand);
                }
                return _urlClickCommand;
            }
        }

        void ExecuteUrlClickCommand()
        {
            // Prefills the scheme when the URL is empty or only whitespace, and leaves any typed
            // value unchanged.
            if (string.IsNullOrWhiteSpace(Configuracao.UrlHub))
            {
                Configuracao.UrlHub = "http://";
            }
        }
    }
}

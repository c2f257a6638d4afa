/*
 * Collects a user name and password, starting from the values cached by UsuarioService, and signs
 * the user in. The constructor also decodes a base64 company logo from the stored configuration.
 * LoginCommand checks that both fields are filled, shows the loading indicator, and runs the
 * authentication off the UI thread. On success it closes the page and opens the operations screen,
 * the open-entry screen or the OS selection screen, depending on local data. On failure it maps
 * the exception text to an alert. The view must set Carregamento before the command runs, because
 * Inicia is called on it without a null check.
 */
using Dratevik.MobileFramework.Core.Views.Dialogs;
using MvvmCross.Core.ViewModels;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Dratevik.ApontamentoColheita.Core.ViewModels
{
    using Dratevik.ApontamentoColheita.Core.Resources;
    using Dratevik.ApontamentoColheita.Core.Service;
    using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
    using Dratevik.MobileFramework.Core.Util;
    using MvvmCross.Platform;
    using System.Net;

    public class LoginViewModel : MvxViewModel
    {
        private UsuarioService _usuarioService;

        private string _usuario;
        private string _senha;
        private byte[] _logoEmpresa;
        private IMvxCommand _loginCommand;

        public IDialogAlerta DialogAlerta { get; set; }
        public ICarregamento Carregamento { get; set; }

        public Action FecharPaginaAction { get; set; }

        public string Usuario
        {
            get
            {
                return _usuario;
            }
            set
            {
                _usuario = value;
                RaisePropertyChanged<string>(() => Usuario);
            }
        }

        public string Senha
        {
            get
            {
                return _senha;
            }
            set
            {
                _senha = value;
                RaisePropertyChanged<string>(() => Senha);
            }
        }

        public byte[] LogoEmpresa
        {
            get
            {
                return _logoEmpresa;
            }
            set
            {
                _logoEmpresa = value;
                RaisePropertyChanged<byte[]>(() => LogoEmpresa);
            }
        }

        /// <summary>
        /// True only when the constructor decoded a logo from the configuration.
        /// </summary>
        public Boolean IsEmpresaLicensiadaVisivel
        {
            get
            {
                return this.LogoEmpresa != null;
            }
        }

        public IMvxCommand LoginCommand
        {
            get
            {
                if (_loginCommand == null)
                {
                    _loginCommand = new MvxCommand(this.ExecuteLoginCommand);
                }
                return _loginCommand;
            }
        }

        public LoginViewModel()
        {
            _usuarioService = new UsuarioService();

            // Prefills both fields from the cache so a returning user can sign in without typing.
            Usuario = _usuarioService.GetLoginCache();
            Senha = _usuarioService.GetSenhaCache();

            this.DialogAlerta = Mvx.Resolve<IDialogAlerta>();

            Configuracao configuracao = Mvx.Resolve<IArmazenamentoConfiguracao>().GetConfiguracao();

            if (!String.IsNullOrWhiteSpace(configuracao.LogoDaEmpresa))
            {
                // Convert.FromBase64String throws FormatException if the stored text is not valid
                // base64, and nothing here catches it, so construction would fail.
                LogoEmpresa = Convert.FromBase64String(configuracao.LogoDaEmpresa);
            }
        }

        /// <summary>
        /// Being async void, it cannot be awaited, and an exception escaping it would not reach any
        /// caller; the try block covers the work after validation.
        /// </summary>
        private async void ExecuteLoginCommand()
        {
            if (IsLoginValido())
            {
                this.Carregamento.Inicia(AppResource.tituloAguarde, AppResource.mensagemAutenticando, false);

                try
                {
                    Boolean isAutenticado = false;
                    // Autentica runs on a thread-pool thread so the UI stays responsive; the local
                    // is read only after the await, so it already holds the result.
                    await Task.Run(() => {
                        isAutenticado = _usuarioService.Autentica(this.Usuario, this.Senha);
                    });

                    if (isAutenticado)
                    {
                        // The login page is closed first, through the Close defined below, and
                        // only then is the next screen chosen and shown.
                        Close(this);

                        OperacaoProgramadaService operacaoProgramadaService = new OperacaoProgramadaService();
                        // With local scheduled operations, a user who is not a leader and has an
                        // open entry goes straight back to it; everyone else gets the operations
                        // list. Without local operations, the user goes to OS selection.
                        if (operacaoProgramadaService.ExistemOperacoesNoBancoLocal())
                        {
                            BoletimColheitaService bcService = new BoletimColheitaService();
                            var usuario = SessaoUsuario<Dratevik.ApontamentoColheita.Core.Modelo.POCO.Usuario>.Usuario;
                            if (bcService.UsuarioLogadoPossuiApontamentoAberto() && !usuario.IsLider)
                            {
                                var jsonConverter = Mvx.Resolve<MvvmCross.Platform.Platform.IMvxJsonConverter>();
                                ApontamentoStartStopViewModel.ParametrosNavegacao parametroCarregaApontamentoAberto = new ApontamentoStartStopViewModel.ParametrosNavegacao
                                {
                                    IsCarregaApontamentoAberto = true
                                };
                                this.ShowViewModel<ApontamentoStartStopViewModel>(parametroCarregaApontamentoAberto);
                            }
                            else
                            {
                                this.ShowViewModel<OperacoesProgramadasViewModel>();
                            }
                        }
                        else
                        {
                            this.ShowViewModel<SelecaoOSViewModel>();
                        }
                    }
                    else
                    {
                        this.DialogAlerta.Abre(AppResource.mensagemErroLoginInvalido);
                    }
                }
                catch (WebException)
                {
                    // A WebException that reaches this point gets the generic connection-failure
                    // message.
                    DialogAlerta.Abre(AppResource.tituloAviso, AppResource.mensagemFalhaConexaoServidor);
                }
                catch (Exception exception)
                {
                    // Other exceptions are classified by substrings of their message, and the
                    // first matching branch wins. For example, a message containing "(404) Not
                    // Found" takes the second branch and shows "- <connection failure>", a blank
                    // line, then "- <error code title>: 404.".
                    if (exception.Message.Contains("#sys.alert.dispositivo.sem.grupo.dispositivo") || exception.Message.Contains("sys.alert.dispositivo.nao.liberado"))
                    {
                        Mvx.Resolve<IDialogAlerta>().Abre(AppResource.tituloAviso, AppResource.mensagemErroDispositivoNaoEstaCadastrado);
                    }
                    else if (exception.Message.Contains("Unable to connect to the remote server") || exception.Message.Contains("404"))
                    {
                        StringBuilder message = new StringBuilder();
                        message.Append("- ");
                        message.Append(AppResource.mensagemFalhaConexaoServidor);
                        if (exception.Message.Contains("404"))
                        {
                            message.Append("\n\n");
                            message.Append("- ");
                            message.Append(AppResource.tituloCodigoErro);
                            message.Append(": 404.");
                        }
                        DialogAlerta.Abre(AppResource.tituloAviso, message.ToString());
                    }
                    else if (exception.Message.Contains("Internal Server Error") || exception.Message.Contains("500"))
                    {
                        StringBuilder message = new StringBuilder();
                        message.Append("- ");
                        message.Append(AppResource.mensagemServidorIndisponivel);
                        if (exception.Message.Contains("500"))
                        {
                            message.Append("\n\n");
                            message.Append("- ");
                            message.Append(AppResource.tituloCodigoErro);
                            message.Append(": 500.");
                        }
                        DialogAlerta.Abre(AppResource.tituloAviso, message.ToString());
                    }
                    else
                    {
                        // Any other failure shows the raw exception message.
                        DialogAlerta.Abre(AppResource.tituloAviso, exception.Message);
                    }
                }
                finally
                {
                    // Runs after success, failure or navigation, so the loading indicator is
                    // always dismissed once it has been started.
                    this.Carregamento?.Finaliza();
                }
            }
        }

        /// <summary>
        /// Declared with new, so it hides the base method only when called through a LoginViewModel
        /// reference. The argument is ignored: a view that supplied FecharPaginaAction closes
        /// itself, and otherwise the base Close is used.
        /// </summary>
        public new bool Close(IMvxViewModel viewModel)
        {
            if (this.FecharPaginaAction != null)
            {
                FecharPaginaAction();
                return true;
            }
            else
            {
                return base.Close(this);
            }
        }

        /// <summary>
        /// Only the first empty field is reported, with the user name checked before the password,
        /// so the user sees one alert at a time.
        /// </summary>
        private Boolean IsLoginValido()
        {
            if (String.IsNullOrWhiteSpace(Usuario))
            {
                DialogAlerta.Abre(AppResource.mensagemPreenchaUsuario);
                return false;
            }

            if (String.IsNullOrWhiteSpace(Senha))
            {
                DialogAlerta.Abre(AppResource.mensagemPreenchaSenha);
                return false;
            }

            return true;
        }
    }
}

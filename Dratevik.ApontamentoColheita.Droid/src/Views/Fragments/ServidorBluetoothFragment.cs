/*
 * Makes this device a Bluetooth server that other devices pull data from. Picking a paired or
 * newly found device connects BluetoothServidor to it. After that, AguardaRequisicao loops on
 * incoming request codes and answers each one: it sends the order file, the stored SQLite database
 * or the app package, or it imports bulletins sent by the other side. A nested receiver,
 * registered in OnResume and removed in OnPause, handles discovery results, discovery end and link
 * loss. A cancellable loading indicator covers each wait.
 */
using System;
using System.Threading;

using Android.Bluetooth;

using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Core.Util;
using Dratevik.ApontamentoColheita.Droid.Bluetooth;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.ApontamentoColheita.Droid.Views.Dialogs;

using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Shared.Attributes;
using Android.App;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dratevik.MobileFramework.Droid.Service;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Droid.Views.Dialogs;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, true)]
    public class ServidorBluetoothFragment : MvxFragment<ServidorBluetoothViewModel>
    {
        private Android.Views.View _view;
        private DispositivoAdapter _dispositivosPareadosAdapter;
        private DispositivoAdapter _novosDispositivosAdapter;
        private BluetoothAdapter _bluetoothAdapter;
        private BluetoothReceiver _bluetoothReceiver;
        private Android.Widget.ProgressBar _progressBar;
        private BluetoothServidor _bluetoothServidor;
        private CarregamentoAndroid _carregamento;

        private const int CodigoConectarDispositivoBluetooth = 1;
        /// <summary>
        /// Request code for the enable-Bluetooth prompt, matched in OnActivityResult.
        /// </summary>
        private const int CodigoHabilitarBluetooth = 2;

        private DialogAlertaAndroid _dialogAlerta;

        public override void OnStart()
        {
            var activity = ((MainActivity)Activity);
            activity.InvalidateOptionsMenu();
            // The title and current fragment are set in OnStart, so they are restored each time
            // the fragment becomes visible again.
            activity.SupportActionBar.Title = GetText(Resource.String.titulo_servidor_bluetooth);
            activity.FragmentAtual = this;
            base.OnStart();
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

                _view = this.BindingInflate(Resource.Layout.fragment_servidor_bluetooth, null);

                _dialogAlerta = new DialogAlertaAndroid();

                _carregamento = new CarregamentoAndroid(Activity);

                _progressBar = _view.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBarServidorBluetooth);

                _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

                // Must run before BuscaDispositivos, which writes into _novosDispositivosAdapter
                // and would fail while that adapter is still null.
                this.ConfiguraListasDeDispositivos();

                _bluetoothServidor = new BluetoothServidor();

                var btnBuscaDispositivos = _view.FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.fabBuscaDispositivos);
                btnBuscaDispositivos.Click += (sender, args) =>
                {
                    this.BuscaDispositivos();
                };

                // With Bluetooth off, the user is asked to turn it on, and OnActivityResult starts
                // the search on Ok. Otherwise the search starts at once.
                if (!_bluetoothAdapter.IsEnabled)
                {
                    var intentBluetooth = new Android.Content.Intent(BluetoothAdapter.ActionRequestEnable);
                    this.StartActivityForResult(intentBluetooth, requestCode: CodigoHabilitarBluetooth);
                }
                else
                {
                    this.BuscaDispositivos();
                }

                // The receiver is created here because OnResume, which registers it, runs after
                // OnCreateView.
                _bluetoothReceiver = new BluetoothReceiver(this);

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            RegistraBluetoothReceiver();
        }

        public override void OnPause()
        {
            base.OnPause();
           Activity.UnregisterReceiver(_bluetoothReceiver);
        }

        public override void OnCreateOptionsMenu(Android.Views.IMenu menu, Android.Views.MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
        }

        private void ConfiguraListasDeDispositivos()
        {
            var listViewPareados = _view.FindViewById<Android.Widget.ListView>(Resource.Id.listViewDispositivosPareados);
            // The lambda reads the field at click time, so it uses the adapter that
            // BuscaDispositivos assigns later, not the one present now.
            listViewPareados.ItemClick += (sender, args) => DispositivoItemClick(_dispositivosPareadosAdapter, args.Position);

            var listViewEncontrados = _view.FindViewById<Android.Widget.ListView>(Resource.Id.listViewNovosDispositivos);
            _novosDispositivosAdapter = new DispositivoAdapter(this.Activity);

            listViewEncontrados.Adapter = _novosDispositivosAdapter;
            listViewEncontrados.ItemClick += (sender, args) => DispositivoItemClick(_novosDispositivosAdapter, args.Position);
        }

        /// <summary>
        /// Any earlier connection is cancelled first, then the method waits for the chosen device.
        /// A connect that ends without Conectado is turned into an exception, so the same catch
        /// closes the indicator and shows an error. On success the request loop starts and is not
        /// awaited.
        /// </summary>
        public async void DispositivoItemClick(DispositivoAdapter adapter, int posicao)
        {
            _bluetoothServidor.CancelaConexao();

            var dispositivo = adapter.Dispositivos[posicao];

            Action actionCancelamentoConexao = () =>
            {
                _bluetoothServidor.CancelaConexao();

            };

            _carregamento.Inicia(GetText(Resource.String.carregamento_aguardando_conexao), actionCancelamentoConexao);
            try
            {
                  
                await _bluetoothServidor.Conecta(dispositivo);

                _carregamento.Finaliza();

                if (_bluetoothServidor.Status == StatusBluetoothType.Conectado)
                {
                    this.AguardaRequisicao();
                }
                else
                {
                    throw new Exception(GetText(Resource.String.mensagem_erro_conexao_outro_dispositivo));
                }   
            }
            catch (Exception e)
            {
                _carregamento.Finaliza();
                _dialogAlerta.Abre(GetText(Resource.String.titulo_erro).ToUpper(), e.Message);
            }    
        }

        /// <summary>
        /// A running discovery is cancelled before a new one starts. The found list is emptied, and
        /// the progress bar stays visible until the receiver sees ActionDiscoveryFinished. The
        /// paired list is rebuilt from BondedDevices on every search.
        /// </summary>
        private void BuscaDispositivos()
        {
            if (_bluetoothAdapter.IsDiscovering)
            {
                _bluetoothAdapter.CancelDiscovery();
            }

            this._novosDispositivosAdapter.Dispositivos = new List<BluetoothDevice>();
            this._progressBar.Visibility = Android.Views.ViewStates.Visible;
            _bluetoothAdapter.StartDiscovery();

            var dispositivosPariados = _bluetoothAdapter.BondedDevices;
            _dispositivosPareadosAdapter = new DispositivoAdapter(this.Activity, dispositivosPariados.ToList());

            var listViewPareados = _view.FindViewById<Android.Widget.ListView>(Resource.Id.listViewDispositivosPareados);
            listViewPareados.Adapter = _dispositivosPareadosAdapter;
        }

       

        /// <summary>
        /// The same receiver is registered for three broadcasts, and OnReceive tells them apart by
        /// action.
        /// </summary>
        private void RegistraBluetoothReceiver()
        {
            var filterFound = new Android.Content.IntentFilter(BluetoothDevice.ActionFound);
            Activity.RegisterReceiver(_bluetoothReceiver, filterFound);

            var filterDiscovery = new Android.Content.IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
            Activity.RegisterReceiver(_bluetoothReceiver, filterDiscovery);

            var filterDisconnected = new Android.Content.IntentFilter(BluetoothDevice.ActionAclDisconnected);
            Activity.RegisterReceiver(_bluetoothReceiver, filterDisconnected);
        }

        /// <summary>
        /// Serves requests one at a time while the connection is Conectado and not cancelled. Each
        /// pass shows the indicator, waits for a request code, runs the matching handler on the
        /// thread pool and closes the indicator. An unknown code matches no case, so the loop
        /// simply waits again. Cancelling through the indicator, or any exception, cancels the
        /// token, so the loop ends after the current pass.
        /// </summary>
        private async void AguardaRequisicao()
        {
            var tokenSourceCancelamentoConexao = new CancellationTokenSource();
            var tokenCancelamentoConexao = tokenSourceCancelamentoConexao.Token;


            Action actionCancelaConexao = () =>
            {
                _bluetoothServidor.CancelaConexao();
                tokenSourceCancelamentoConexao.Cancel();
            };

            while (!tokenCancelamentoConexao.IsCancellationRequested &&
                _bluetoothServidor.Status == StatusBluetoothType.Conectado)
            {
                try
                {
                    _carregamento.Inicia(GetText(Resource.String.carregamento_aguardando_requisicao), actionCancelaConexao);

                    var requisicao = await _bluetoothServidor.LeiaRequisicao();

                    switch (requisicao)
                    {
                        case ConstantesColheita.RequisicaoGetOS:
                        {
                            _carregamento.Mensagem = GetText(Resource.String.carregamento_baixando_lista_ordens_servico);

                            // The token passed to Task.Run only keeps the work from starting when
                            // cancellation was already requested; it does not interrupt a transfer
                            // already under way.
                            await Task.Run(async () =>
                            {                                  
                                await this.EnviaListaDeOS();
                            }, tokenCancelamentoConexao);                                                            
                            break;
                        }

                        case ConstantesColheita.RequisicaoGetBanco:
                        {
                            _carregamento.Mensagem = GetText(Resource.String.carregamento_baixando_banco_dados);

                            await Task.Run(async () =>
                            {
                                await this.EnviaBancoSqlite();    
                            }, tokenCancelamentoConexao);
                            break;
                        }

                        case ConstantesColheita.RequisicaoBaixaAtualizacao:
                        {
                            _carregamento.Mensagem = GetText(Resource.String.carregamento_baixando_nova_versao_app);
                            await Task.Run(async () =>
                            {
                                await this.EnviaAtualizacaoApp();
                            }, tokenCancelamentoConexao);
                                    
                            break;
                        }

                        case ConstantesColheita.RequisicaoEnviaBoletins:
                        {
                            _carregamento.Mensagem = GetText(Resource.String.carregamento_baixando_boletins);
                            await Task.Run(async () =>
                            {
                                await this.BaixaBoletins();
                                    
                            }, tokenCancelamentoConexao);

                            break;
                        }
                    }

                    _carregamento.Finaliza();

                }
                catch (Exception e)
                {
                    // After an error the loop cannot continue, because the token is cancelled
                    // below. The user must pick a device again to reconnect.
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);

                    _carregamento.Finaliza();
                    tokenSourceCancelamentoConexao.Cancel();
                    _dialogAlerta.Abre(GetText(Resource.String.titulo_erro).ToUpper(), e.Message);
                }
            }
        }

        private async Task BaixaBoletins()
        {
            // Receives the other device's bulletins and imports them as third-party records.
            var boletins = await _bluetoothServidor.BaixaApontamentos();
            BoletimColheitaService serviceBoletim = new BoletimColheitaService();
            serviceBoletim.ImportaApontamentosDeTerceiros(boletins);
        }

        

        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
        {
            if (requestCode == CodigoHabilitarBluetooth)
            {
                if (resultCode == (int)Android.App.Result.Ok)
                {
                    this.BuscaDispositivos();
                }
                else
                {
                    new DialogAlertaAndroid()
                        .Abre(base.GetText(Resource.String.titulo_information).ToUpper(), base.GetText(Resource.String.mensagem_bluetooth_precisa_estar_ativado));
                }
            }
        }
        private async Task EnviaListaDeOS()
        {
            // Sends the whole order file, read into memory from the path that
            // ControleArquivoBancoOS.Instance holds.
            var bytesListaOS =  System.IO.File.ReadAllBytes(ControleArquivoBancoOS.Instance.Path);

            await this.EnviaArquivo(bytesListaOS);
        }

        private async Task EnviaBancoSqlite()
        {
            var prefs = Mvx.Resolve<Dratevik.MobileFramework.Core.Util.IControlePreferencias>();
            // The database is kept in preferences as Base64 under the key "StringBancoSqlite" and
            // is decoded back to bytes before sending. A missing or malformed value makes
            // Convert.FromBase64String throw, and the request loop then ends with an error dialog.
            string bancoBase64 = prefs.GetInformacao("StringBancoSqlite");

            var bytes = Convert.FromBase64String(bancoBase64);

            await this.EnviaArquivo(bytes);
        }

        private async Task EnviaAtualizacaoApp()
        {
            var service = new AtualizacaoAppAndroidService();
            // Sends the app package stored on this device, looked up by its file name.
            var appBytes = service.GetArquivoDeAtualizacaoDoDispositivo("DRATEVIK_ApontamentoColheita.apk");

            await this.EnviaArquivo(appBytes);
        }

        private async Task EnviaArquivo(byte[] arquivo)
        {
            // EnviaDados is called without await, so Task.Run moves the call off the caller's
            // thread and lets callers await its completion.
            await Task.Run(() =>
            {
                _bluetoothServidor.EnviaDados(arquivo);
            });
        }

        /// <summary>
        /// A found device is added only when it is not already bonded, since paired devices have
        /// their own list, and not already present; the list is then redrawn. The end of discovery
        /// hides the progress bar. Link loss cancels the server connection, and AguardaRequisicao
        /// also stops once Status is no longer Conectado.
        /// </summary>
        public class BluetoothReceiver : Android.Content.BroadcastReceiver
        {
            private ServidorBluetoothFragment _servidorBluetoothFragment;
            public BluetoothReceiver(ServidorBluetoothFragment fragment)
            {
                _servidorBluetoothFragment = fragment;
            }


            public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
            {
                string action = intent.Action;

                if (BluetoothDevice.ActionFound.Equals(action))
                {
                    var dispositivo = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);

                    if (dispositivo.BondState != Bond.Bonded && !_servidorBluetoothFragment._novosDispositivosAdapter.Dispositivos.Contains(dispositivo))
                    {
                        _servidorBluetoothFragment._novosDispositivosAdapter.Dispositivos.Add(dispositivo);
                        _servidorBluetoothFragment._novosDispositivosAdapter.NotifyDataSetChanged();
                    }
                }
                else if (BluetoothAdapter.ActionDiscoveryFinished.Equals(action))
                {
                    _servidorBluetoothFragment._progressBar.Visibility = Android.Views.ViewStates.Invisible;
                }
                else if (BluetoothDevice.ActionAclDisconnected.Equals(action))
                {
                    _servidorBluetoothFragment._bluetoothServidor.CancelaConexao();
                }  
          }                
       }
   }
}

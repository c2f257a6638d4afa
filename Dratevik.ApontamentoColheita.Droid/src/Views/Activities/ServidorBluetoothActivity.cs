/*
 * Runs this device as a Bluetooth server: it lists paired devices and devices found by discovery,
 * connects to the one the user taps, and serves that device's requests until the link ends.
 * OnCreate wires the lists, the broadcast receiver and the floating button, then either starts
 * discovery or asks for Bluetooth to be enabled and resumes in OnActivityResult. After a
 * connection, AguardaRequisicao loops reading request codes and answers each one by sending the OS
 * file, the SQLite database or the app package, or by receiving and importing harvest reports.
 * _bluetoothServidor and _carregamento are shared by the click handler, the request loop and the
 * receiver.
 */
namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    using Android.App;
    using Android.Bluetooth;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Support.Design.Widget;
    using Android.Support.V7.App;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using Dratevik.ApontamentoColheita.Core.Dao;
    using Dratevik.ApontamentoColheita.Core.Modelo.Types;
    using Dratevik.ApontamentoColheita.Core.Service;
    using Dratevik.ApontamentoColheita.Core.Util;
    using Dratevik.ApontamentoColheita.Droid.Bluetooth;
    using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
    using Dratevik.MobileFramework.Core.Util;
    using Dratevik.MobileFramework.Droid.Service;
    using Dratevik.MobileFramework.Droid.Util;
    using Dratevik.MobileFramework.Droid.Views.Dialogs;
    using MvvmCross.Platform;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Action = System.Action;

    [Activity(Label = "@string/tituloServidorBluetooth", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ServidorBluetoothActivity : AppCompatActivity
    {
        private DispositivoAdapter _dispositivosPareadosAdapter;
        private DispositivoAdapter _novosDispositivosAdapter;
        private BluetoothAdapter _bluetoothAdapter;
        private BluetoothReceiver _bluetoothReceiver;
        private ProgressBar _progressBar;
        private BluetoothServidor _bluetoothServidor;
        private CarregamentoAndroid _carregamento;
        private const Int32 CodigoConectarDispositivoBluetooth = 1;
        /// <summary>
        /// Request code passed to StartActivityForResult and matched in OnActivityResult.
        /// </summary>
        private const Int32 CodigoHabilitarBluetooth = 2;
        private DialogAlertaAndroid _dialogAlerta;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_servidor_bluetooth);
            // Keeps the screen on while this activity is shown, including during long transfers.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            _dialogAlerta = new DialogAlertaAndroid();
            _carregamento = new CarregamentoAndroid(this);
            ConfiguraToolbar();
            _progressBar = FindViewById<ProgressBar>(Resource.Id.pbProcurandoDispositivos);
            _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            // The lists are set up before the receiver is registered, because the receiver adds
            // found devices to _novosDispositivosAdapter.
            ConfiguraListasDeDispositivos();
            RegistraBluetoothReceiver();
            _bluetoothServidor = new BluetoothServidor();
            var fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Click += (sender, args) =>
                {
                    BuscaDispositivos();
                };
            // When Bluetooth is off, discovery waits for the user's answer to the enable request,
            // which is handled in OnActivityResult.
            if (!_bluetoothAdapter.IsEnabled)
            {
                var intentHabilitaBluetooth = new Intent(BluetoothAdapter.ActionRequestEnable);
                StartActivityForResult(intentHabilitaBluetooth, CodigoHabilitarBluetooth);
            }
            else
            {
                BuscaDispositivos();
            }

        }

        private void ConfiguraToolbar()
        {
            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarBluetooth);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            toolbar.NavigationClick += (sender, args) =>
            {
                OnBackPressed();
            };
        }

        /// <summary>
        /// Receives discovery and disconnect broadcasts for the activity and updates its lists,
        /// progress bar and server connection.
        /// </summary>
        public class BluetoothReceiver : BroadcastReceiver
        {
            private ServidorBluetoothActivity _activity;

            public BluetoothReceiver(ServidorBluetoothActivity activity)
            {
                _activity = activity;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                string action = intent.Action;

                if (BluetoothDevice.ActionFound.Equals(action))
                {
                    BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // Bonded devices are skipped because they already appear in the paired list,
                    // and a device reported twice is added once.
                    if (device.BondState != Bond.Bonded && !(_activity._novosDispositivosAdapter.Dispositivos).Contains(device))
                    {
                        _activity._novosDispositivosAdapter.Dispositivos.Add(device);
                        _activity._novosDispositivosAdapter.NotifyDataSetChanged();
                    }
                }
                else if (BluetoothAdapter.ActionDiscoveryFinished.Equals(action))
                {
                    _activity._progressBar.Visibility = ViewStates.Gone;
                }
                else if (BluetoothDevice.ActionAclDisconnected.Equals(action))
                {
                    // A dropped remote link closes the server connection.
                    _activity._bluetoothServidor.CancelaConexao();
                }
            }
        }

        private void ConfiguraListasDeDispositivos()
        {
            var listViewDispositivosPareados = FindViewById<ListView>(Resource.Id.lv_dispositivos_pareados);
            // The handler reads _dispositivosPareadosAdapter at click time, so it sees the adapter
            // that BuscaDispositivos creates later.
            listViewDispositivosPareados.ItemClick += (sender, args) =>
            {
                DispositivoItemClick(_dispositivosPareadosAdapter, args.Position);
            };

            var listViewNovosDispositivos = FindViewById<ListView>(Resource.Id.lv_dispositivos_novos);
            _novosDispositivosAdapter = new DispositivoAdapter(this);
            listViewNovosDispositivos.Adapter = _novosDispositivosAdapter;
            listViewNovosDispositivos.ItemClick += (sender, args) =>
            {
                DispositivoItemClick(_novosDispositivosAdapter, args.Position);
            };
        }

        /// <summary>
        /// Connects to the tapped device behind a loading dialog whose cancel drops the connection.
        /// A status other than Conectado after Conecta is turned into an exception. Both that case
        /// and a failed connect therefore close the dialog and show the message in an alert.
        /// </summary>
        public async void DispositivoItemClick(DispositivoAdapter adapter, int posicao)
        {
            // Drops any earlier connection before starting a new one.
            _bluetoothServidor.CancelaConexao();
            var bluetoothDevice = adapter.Dispositivos[posicao];
            Action action = () =>
            {
                _bluetoothServidor.CancelaConexao();
            };

            _carregamento.Inicia(GetText(Resource.String.carregamentoConexao), action);
            try
            {
                await _bluetoothServidor.Conecta(bluetoothDevice);
                _carregamento.Finaliza();
                if (_bluetoothServidor.Status.Equals(StatusBluetoothType.Conectado))
                {
                    // AguardaRequisicao is async void, so this call returns at its first await and
                    // the loop keeps running on its own.
                    AguardaRequisicao();
                }
                else throw new Exception(GetText(Resource.String.mensagemConexaoFalha));
            }
            catch (Exception e)
            {
                _carregamento.Finaliza();
                _dialogAlerta.Abre(GetText(Resource.String.titulo_dialog_aviso).ToUpper(),e.Message);
            }

        }

        /// <summary>
        /// Restarts discovery with an empty list of new devices and rebuilds the paired list from
        /// the adapter's bonded devices.
        /// </summary>
        private void BuscaDispositivos()
        {
            // A discovery already under way is cancelled first so that it starts over.
            if (_bluetoothAdapter.IsDiscovering)
            {
                _bluetoothAdapter.CancelDiscovery();
            }

            _novosDispositivosAdapter.Dispositivos = new List<BluetoothDevice>();

            _progressBar.Visibility = ViewStates.Visible;
            _bluetoothAdapter.StartDiscovery();
            var dispositivosPareados = _bluetoothAdapter.BondedDevices;
            _dispositivosPareadosAdapter = new DispositivoAdapter(this, dispositivosPareados.ToList());
            var listViewDispositivos = FindViewById<ListView>(Resource.Id.lv_dispositivos_pareados);
            listViewDispositivos.Adapter = _dispositivosPareadosAdapter;
        }

        /// <summary>
        /// One receiver instance handles three actions, each registered with its own filter.
        /// </summary>
        private void RegistraBluetoothReceiver()
        {
            _bluetoothReceiver = new BluetoothReceiver(this);
            var filtroDispositivoEncontrado = new IntentFilter(BluetoothDevice.ActionFound);
            RegisterReceiver(_bluetoothReceiver, filtroDispositivoEncontrado);

            var filtroDescobertaFinalizada = new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
            RegisterReceiver(_bluetoothReceiver, filtroDescobertaFinalizada);

            var filtroConexaoRemotaFinalizada = new IntentFilter(BluetoothDevice.ActionAclDisconnected);
            RegisterReceiver(_bluetoothReceiver, filtroConexaoRemotaFinalizada);
        }

        /// <summary>
        /// Serves requests while the connection stays Conectado and no cancel was requested. Each
        /// pass shows the loading dialog, awaits the next request code, updates the dialog message
        /// and runs the matching handler on the thread pool. A code that matches no case just
        /// closes the dialog and waits for the next request. Any exception ends the loop by
        /// cancelling the token and shows its message.
        /// </summary>
        private async void AguardaRequisicao()
        {
            var tokenSourceCancelamentoConexao = new CancellationTokenSource();
            var tokenCancelamentoConexao = tokenSourceCancelamentoConexao.Token;
            // Used as the loading dialog's cancel action: it drops the connection and stops the
            // loop at its next check.
            Action actionCancelaConexao = () =>
            {
                _bluetoothServidor.CancelaConexao();
                tokenSourceCancelamentoConexao.Cancel();
            };
            while (!tokenCancelamentoConexao.IsCancellationRequested && _bluetoothServidor.Status.Equals(StatusBluetoothType.Conectado))
            {
                try
                {
                    _carregamento.Inicia(GetText(Resource.String.carregamentoServidor), actionCancelaConexao);

                    switch (await _bluetoothServidor.LeiaRequisicao())
                    {
                        case ConstantesColheita.RequisicaoGetOS:
                            _carregamento.Mensagem = GetText(Resource.String.carregamentoServidorEnviandoOS);
                            // The token only prevents a task that has not started; a transfer
                            // already running is stopped by closing the connection.
                            await Task.Run(async () => await EnviaListaDeOS(), tokenCancelamentoConexao);
                            break;
                        case ConstantesColheita.RequisicaoGetBanco:
                            _carregamento.Mensagem = GetText(Resource.String.carregamentoServidorEnviandoArquivo);
                            await Task.Run(async () => await EnviaBancoSqlite(), tokenCancelamentoConexao);
                            break;
                        case ConstantesColheita.RequisicaoBaixaAtualizacao:
                            _carregamento.Mensagem = GetText(Resource.String.carregamentoServidorEnviandoApp);
                            await Task.Run(async () => await EnviaAtualizacaoApp(), tokenCancelamentoConexao);
                            break;
                        case ConstantesColheita.RequisicaoEnviaBoletins:
                            _carregamento.Mensagem = GetText(Resource.String.carregamentoServidorBaixandoApontamentos);
                            await Task.Run(async () => await BaixaBoletins(), tokenCancelamentoConexao);
                            break;
                    }

                    _carregamento.Finaliza();
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                    System.Console.WriteLine(e.StackTrace);
                    _carregamento.Finaliza();
                    // Cancelling here ends the loop, so one failed request stops the serving.
                    tokenSourceCancelamentoConexao.Cancel();
                    _dialogAlerta.Abre(GetText(Resource.String.titulo_dialog_aviso).ToUpper(), e.Message);
                }
            }
        }

        /// <summary>
        /// Receives a reports file from the client and hands it to BoletimColheitaService to
        /// import.
        /// </summary>
        private async Task BaixaBoletins()
        {
            var arquivoBoletim = await _bluetoothServidor.BaixaApontamentos();
            var controleBoletimColheita = new BoletimColheitaService();
            controleBoletimColheita.ImportaApontamentosDeTerceiros(arquivoBoletim);
        }
        
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only the enable-Bluetooth request is handled here; a refusal leaves discovery
            // unstarted and shows an alert.
            if(requestCode == CodigoHabilitarBluetooth)
            {
                if(resultCode == Result.Ok)
                {
                    BuscaDispositivos();
                }
                else
                {
                    var dialogAlerta = new DialogAlertaAndroid();
                    dialogAlerta.Abre(GetText(Resource.String.titulo_dialog_aviso).ToUpper(), GetText(Resource.String.mensagemErroBluetoothDesabilitado));
                }
            }
        }

        private async Task EnviaListaDeOS()
        {
            // Reads the whole OS database file, whose path comes from the Android control set in
            // RegistroTipos.
            var arquivo = File.ReadAllBytes(ControleArquivoBancoOS.Instance.Path);
            await EnviaArquivo(arquivo);
        }

        private async Task EnviaBancoSqlite()
        {
            var configuracao = Mvx.Resolve<IControlePreferencias>();
            var stringSqlite = configuracao.GetInformacao("StringBancoSqlite");
            // The database is kept in preferences as a base64 string and is decoded to its bytes
            // before sending.
            var arquivo = Convert.FromBase64String(stringSqlite) ;
            await EnviaArquivo(arquivo);
        }

        private async Task EnviaAtualizacaoApp()
        {
            var atualizacaoAppService = new AtualizacaoAppAndroidService();
            // Gets the bytes of the named APK from the update service.
            var arquivo = atualizacaoAppService.GetArquivoDeAtualizacaoDoDispositivo("DRATEVIK_ApontamentoColheita.apk");
            await EnviaArquivo(arquivo);
        }

        private async Task EnviaArquivo(byte[] arquivo)
        {
            // Sending runs on the thread pool, so the caller's await does not block on EnviaDados.
            await Task.Run(() => _bluetoothServidor.EnviaDados(arquivo));
        }
    }
}

/*
 * Lists service orders for selection in MainActivity's content frame. When the device is online,
 * the view model loads them; otherwise they are loaded over Bluetooth. The view model receives a
 * loading indicator and callbacks to refill the page over Bluetooth, to download the database, and
 * to switch to OperacoesProgramadasFragment. The Bluetooth path asks for the adapter to be enabled
 * and made discoverable, connects the shared BluetoothCliente, downloads the list, and then reads
 * the orders from OrdemServicoDao with selection turned off. A nested receiver drops the
 * connection when the link is lost.
 */
using System;
using System.Threading.Tasks;

using Android.Bluetooth;
using MvvmCross.Platform;
using Plugin.Connectivity;

using Dratevik.ApontamentoColheita.Core;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.Dao;
using Dratevik.ApontamentoColheita.Core.Modelo;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.ApontamentoColheita.Droid.Views.Dialogs;
using Dratevik.ApontamentoColheita.Droid.Bluetooth;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Shared.Attributes;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Core.Views.Dialogs;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, true)]
    public class SelecaoOSFragment : MvxFragment<SelecaoOSViewModel>
    {
        private Android.Views.View _view;
        private BluetoothAdapter _bluetoothAdapter;
        private BluetoothCliente _bluetoothCliente;
        private BluetoothReceiver _bluetoothReceiver;
        private CarregamentoAndroid _carregamento;

        /// <summary>
        /// Request code for the enable-Bluetooth prompt; OnActivityResult matches it to resume
        /// loading.
        /// </summary>
        private const int HabilitaBluetooth = 0x1;
        private const int TornarDispostivoVisivel = 0x2;

        private IDialogAlerta _dialogAlerta;

        public override void OnStart()
        {
            // The fragment must be hosted by MainActivity. Recording it as the current fragment
            // before invalidating the menu lets the activity rebuild its options menu for this
            // screen.
            var activity = ((MainActivity)Activity);


            activity.FragmentAtual = this;
            activity.InvalidateOptionsMenu();

            base.OnStart();
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Handed over once the view model exists, so the view model can trigger the fragment
            // swap without knowing about fragments.
            this.ViewModel.RedirecionaParaOperacoesProgramadas = this.RedirecionaParaOperacoesProgramadas;
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _dialogAlerta = new DialogAlertaAndroid();
            _carregamento = new CarregamentoAndroid(Activity);
            // The same indicator instance is shared with the Bluetooth methods below.
            ViewModel.Carregamento = _carregamento;

            _view = this.BindingInflate(Resource.Layout.fragment_selecao_os, null);
            // Both actions are stored on the view model so that it can start the Bluetooth refresh
            // and the database download, which need this fragment's adapter, client and indicator.
            ViewModel.PreenchePaginaViaBluetoothAction = this.PreenchePaginaViaBluetooth;
            ViewModel.BaixaBancoDeDadosViaBluetoothAction = this.BaixaOSViaBluetooth;

            var activity = ((MvvmCross.Droid.Support.V7.AppCompat.MvxCachingFragmentCompatActivity)this.Activity);
            activity.SupportActionBar.Title = GetString(Resource.String.titulo_selecao_os);

            var listViewOS = _view.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.lvListaOS);
            listViewOS.Adapter = new SelecaoOSAdapter(activity.BindingContext as MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext, activity);

            // The field is filled only while empty, so a recreated view keeps using the shared
            // client and its current connection status.
            if (_bluetoothCliente == null)
            {
                _bluetoothCliente = BluetoothCliente.Instance;
            }

            var swipeToRefresh = _view.FindViewById<MvxSwipeRefreshLayout>(Resource.Id.swipe_refresh_layout_selecao_os);
            swipeToRefresh.SetColorSchemeResources(Resource.Color.colorAccent);

            // The page is filled once per view creation: from the view model when any network is
            // available, and over Bluetooth otherwise.
            if(Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                ViewModel.PreenchePagina();
            }
            else
            {
                this.PreenchePaginaViaBluetooth();
            }
        
            return _view;
        }

        public override void OnDestroyView()
        {
            // Setting the field to null after unregistering lets RegistraBluetoothReceiver
            // register a fresh receiver when the view is created again.
            if (_bluetoothReceiver != null)
            {
                Activity.UnregisterReceiver(_bluetoothReceiver);
                _bluetoothReceiver = null;
            }

            base.OnDestroyView();
        }

        private void RedirecionaParaOperacoesProgramadas()
        {
            // CommitAllowingStateLoss lets the swap go through even after the activity has saved
            // its state. The tag is the full name of the target view model.
            FragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.content_frame, new OperacoesProgramadasFragment(), "Dratevik.ApontamentoColheita.Core.ViewModels.OperacoesProgramadasViewModel")
                .CommitAllowingStateLoss();
        }

        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
        {
            // Only the enable-Bluetooth request is handled. On Ok the whole Bluetooth load
            // restarts from the top; on refusal the page stays empty, because its lists were
            // already cleared.
            if (requestCode == HabilitaBluetooth)
            {
                if (resultCode == (int)Android.App.Result.Ok)
                {
                    this.PreenchePaginaViaBluetooth();
                }
                else
                {
                    new DialogAlertaAndroid()
                        .Abre(base.GetText(Resource.String.titulo_information).ToUpper(),base.GetText(Resource.String.mensagem_bluetooth_precisa_estar_ativado));
                }
            }
        }

        private async void PreenchePaginaViaBluetooth()
        {
            // Both lists are cleared first, so nothing stale is shown while Bluetooth loads, and
            // the page stays empty if a later step stops or fails.
            this.ViewModel.OrdensServicoFiltradas = null;
            this.ViewModel.TodasOrdensServico = null;

            if (_bluetoothAdapter == null)
            {
                _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            }

            // The receiver is registered once per view; OnDestroyView unregisters it.
            this.RegistraBluetoothReceiver();


            // With the adapter off, the method asks the user to enable it and returns.
            // OnActivityResult calls this method again on Ok.
            if (!_bluetoothAdapter.IsEnabled)
            {
                var intentBluetooth = new Android.Content.Intent(BluetoothAdapter.ActionRequestEnable);
                StartActivityForResult(intentBluetooth, requestCode: HabilitaBluetooth);
                return;
            }

            // Discoverability is requested only when the device is not already discoverable and
            // the client is neither connected nor connecting.
            if ((_bluetoothAdapter.ScanMode != ScanMode.ConnectableDiscoverable) &&
                !_bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado) &&
                !_bluetoothCliente.Status.Equals(StatusBluetoothType.Conectando))
            {
                this.HabilitaVisualizacaoBluetooth();
            }          

            try
            {
                // Given to the loading indicator so the user can abort the connect or the download
                // in progress.
                Action actionCancelamentoConexao = () =>
                {
                    _bluetoothCliente.CancelaConexao();

                };

                // These are two separate ifs, not if/else, so a successful connect lets the
                // download run in the same call. If Conecta ends in any other status, nothing is
                // downloaded and no message appears.
                if (_bluetoothCliente.Status == StatusBluetoothType.Desconectado)
                {
                    _carregamento.Inicia(Activity.GetText(Resource.String.carregamento_conectando_servidor), actionCancelamentoConexao);
                    await _bluetoothCliente.Conecta();
                    _carregamento.Finaliza();
                }

                if (_bluetoothCliente.Status == StatusBluetoothType.Conectado)
                {
                    _carregamento.Inicia(GetText(Resource.String.carregamento_baixando_lista_os), actionCancelamentoConexao);

                    await _bluetoothCliente.BaixaListaOS();

                    _carregamento.Finaliza();


                    // The orders shown come from the local OrdemServicoDao after the download, not
                    // from the awaited call.
                    var dao = new OrdemServicoDao();

                    var listaOS = dao.Listar();

                    foreach (var os in listaOS)
                    {
                        // Orders loaded over Bluetooth are shown with selection turned off.
                        os.IsSelecaoHabilitada = false;
                    }

                    this.ViewModel.TodasOrdensServico = listaOS;                    
                }        
            }
            catch (Exception e)
            {
                _carregamento.Finaliza();
                new DialogAlertaAndroid()
                  .Abre(e.Message);
            }
        }

        /// <summary>
        /// Downloads the SQLite database from the connected server and saves it through the view
        /// model's service. The indicator is closed on success and on failure, and errors are
        /// rethrown so the caller sees them. When the client is not connected, an exception
        /// carrying a localized message is thrown instead.
        /// </summary>
        private async Task BaixaOSViaBluetooth()
        {
            if (_bluetoothCliente.Status == StatusBluetoothType.Conectado)
            {
                Action actionCancelamentoConexao = () =>
                {
                    _bluetoothCliente.CancelaConexao();

                };

                try
                {
                    _carregamento.Inicia(GetText(Resource.String.carregamento_baixando_sqlite), actionCancelamentoConexao);

                    byte[] bancoSqlite = await _bluetoothCliente.BaixaBancoSqlite();

                    this.ViewModel.Service.SalvaBancoDeDados(bancoSqlite);

                    _carregamento.Finaliza();
                }
                catch (Exception e)
                {
                    _carregamento.Finaliza();
                    throw e;
                }      
            }
            else
            {
                throw new Exception(GetText(Resource.String.mensagem_nao_conexao_bluetooth));
            }
        }


        private void HabilitaVisualizacaoBluetooth()
        {
            // Requests 300 seconds of discoverability. StartActivity is used rather than
            // StartActivityForResult, so no result comes back here.
            var visibilidadeBluetooth = new Android.Content.Intent(BluetoothAdapter.ActionRequestDiscoverable);
            visibilidadeBluetooth.PutExtra(BluetoothAdapter.ExtraDiscoverableDuration, 300);

            this.StartActivity(visibilidadeBluetooth);
        }

        private void RegistraBluetoothReceiver()
        {
            // This guard keeps the receiver to one registration per view; OnDestroyView clears it.
            if (_bluetoothReceiver != null)
            {
                return;
            }

            _bluetoothReceiver = new BluetoothReceiver(this);

            // One receiver instance listens for both link-lost and disconnect-requested
            // broadcasts.
            var filterDisconnected = new Android.Content.IntentFilter(BluetoothDevice.ActionAclDisconnected);
            Activity.RegisterReceiver(_bluetoothReceiver, filterDisconnected);

            var filterDisconnectRequested = new Android.Content.IntentFilter(BluetoothDevice.ActionAclDisconnectRequested);
            Activity.RegisterReceiver(_bluetoothReceiver, filterDisconnectRequested);
        }

        private void InformaCancelamentoConexao()
        {
            _dialogAlerta.Abre(GetText(Resource.String.titulo_information).ToUpper(), GetText(Resource.String.mensagem_servidor_bluetooth_desconectado));
        }


        /// <summary>
        /// Reacts to the action values of BluetoothDevice.ActionAclDisconnected and
        /// ActionAclDisconnectRequested in the same way. Only while the client is connected does it
        /// cancel the connection and tell the user; a drop during connecting or after disconnection
        /// shows nothing.
        /// </summary>
        public class BluetoothReceiver : Android.Content.BroadcastReceiver
        {
            private SelecaoOSFragment _fragment;
            public BluetoothReceiver(SelecaoOSFragment fragment)
            {
                this._fragment = fragment;
            }

            public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
            {
                var action = intent.Action;

                if ("android.bluetooth.device.action.ACL_DISCONNECTED".Equals(action))
                {
                    if (_fragment._bluetoothCliente.Status == StatusBluetoothType.Conectado)
                    {
                        _fragment._bluetoothCliente.CancelaConexao();
                        _fragment.InformaCancelamentoConexao();

                    }
                }
                else if ("android.bluetooth.device.action.ACL_DISCONNECT_REQUESTED".Equals(action))
                {
                    if (_fragment._bluetoothCliente.Status == StatusBluetoothType.Conectado)
                    {
                        _fragment._bluetoothCliente.CancelaConexao();
                        _fragment.InformaCancelamentoConexao();
                    }
                }
            }                
        }
    }
}

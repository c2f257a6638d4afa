/*
 * Drives the navigation drawer menu of the main screen. It hides the leader-only items, shows the
 * number of bulletins waiting for upload in a menu title, and turns each menu choice into a view
 * model navigation or an action. Uploading bulletins and downloading an app update each go over
 * the internet when connectivity reports a connection, and otherwise over Bluetooth through the
 * shared `BluetoothCliente` instance. The Bluetooth paths set the adapter and client fields on
 * first use and register one disconnect receiver. If Bluetooth is off they ask to enable it, and
 * `OnActivityResult` restarts the same path. `OnDestroyView` unregisters that receiver.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.MobileFramework.Core.Dao;
using Dratevik.MobileFramework.Droid.Service;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Droid.Bluetooth;
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using MvvmCross.Droid.Shared.Attributes;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using System.IO;
using Plugin.Connectivity;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Binding.Droid.BindingContext;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    /// <summary>
    /// Hosted in the `FrameLayout` of the main view model and kept off the back stack, so Back does
    /// not return to this fragment's earlier state.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.FrameLayout, addToBackStack:false)]
    [Register("dratevik.apontamentocolheita.droid.views.fragments.MenuFragment")]
    public class MenuFragment : MvxFragment<MenuViewModel>, NavigationView.IOnNavigationItemSelectedListener
    {
        /// <summary>
        /// Reacts to both ACL broadcasts the same way. It cancels the connection and tells the user
        /// only when the client is `Conectado`, so a disconnect while connecting or while
        /// `EnviandoDados` is ignored. It reads the outer fragment's private client, which the
        /// callers set before registering this receiver.
        /// </summary>
        public class BluetoothReceiver : BroadcastReceiver
        {
            private MenuFragment _fragment;

            public BluetoothReceiver(MenuFragment fragment)
            {
                _fragment = fragment;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                string action = intent.Action;
                if (BluetoothDevice.ActionAclDisconnected.Equals(action))
                {
                    if (_fragment._bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado))
                    {
                        _fragment._bluetoothCliente.CancelaConexao();
                        _fragment.InformaCancelamentoConexao();
                    }
                }
                else if (BluetoothDevice.ActionAclDisconnectRequested.Equals(action))
                {
                    if (_fragment._bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado))
                    {
                        _fragment._bluetoothCliente.CancelaConexao();
                        _fragment.InformaCancelamentoConexao();
                    }
                }
            }
        }

        /// <summary>
        /// The last checked drawer item, unchecked when another is chosen so that only one item
        /// shows as selected.
        /// </summary>
        IMenuItem previousMenuItem;
        private BluetoothCliente _bluetoothCliente;
        private BluetoothAdapter _bluetoothAdapter;
        private BluetoothReceiver _bluetoothReceiver;
        private CarregamentoDeterminado _carregamentoDeterminado;
        /// <summary>
        /// Request code for enabling Bluetooth in the update download flow. `OnActivityResult` uses
        /// it to resume `BaixaAtualizacaoViaBluetooth`.
        /// </summary>
        private const int HabilitarBluetooth = 1;
        /// <summary>
        /// Request code for enabling Bluetooth in the upload flow, which resumes
        /// `UploadBoletinsViaBluetooth`.
        /// </summary>
        private const int HabilitarBluetoothUpload = 2;
        private BoletimColheitaService _boletimColheitaService;
        private NavigationView _navigationView;

        /// <summary>
        /// Inflates the bound layout, wires this fragment as the item listener and applies the
        /// leader check from the static session user. It also creates the service that `OnResume`
        /// and both upload paths rely on, so it must run before them, as the fragment lifecycle
        /// ensures.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.menu, null);


            _navigationView = view.FindViewById<NavigationView>(Resource.Id.nav_view);
            _navigationView.SetNavigationItemSelectedListener(this);

            var menu = _navigationView.Menu;
            IMenuItem acessoConfiguracoes = menu.FindItem(Resource.Id.nav_configuracoes);
            IMenuItem acessoDispositivosBluetooth = menu.FindItem(Resource.Id.nav_dispositivos);

            // Non-leaders lose the settings and Bluetooth devices entries. The items stay in the
            // menu but are not shown.
            if (!SessaoUsuario<Usuario>.Usuario.IsLider)
            {
                acessoConfiguracoes.SetVisible(false);
                acessoDispositivosBluetooth.SetVisible(false);
            }

            _boletimColheitaService = new BoletimColheitaService();

            return view;
        }

        /// <summary>
        /// Unregisters before the base call and clears the field, so that
        /// `RegistraBluetoothReceiver` registers a fresh receiver when the view is created again.
        /// </summary>
        public override void OnDestroyView()
        {
            if (_bluetoothReceiver != null)
            {
                Activity.UnregisterReceiver(_bluetoothReceiver);
                _bluetoothReceiver = null;
            }

            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Recounts on every resume, so uploads or new bulletins from other screens show in the
            // menu title when the user returns.
            var quantidade = _boletimColheitaService.ContaBoletinsParaUpload();
            SetQuantidadeBoletinsPendentes(quantidade);
        }

        /// <summary>
        /// The item is made checkable before it is checked, and the previous item is unchecked.
        /// `Navigate` is started without awaiting and `true` is returned at once, so the drawer
        /// shows the selection immediately.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem item)
        {

            item.SetCheckable(true);
            item.SetChecked(true);

            if (previousMenuItem != null)
                previousMenuItem.SetChecked(false);

            previousMenuItem = item;
            Navigate(item.ItemId);
            return true;
        }

        private async Task Navigate(int itemId)
        {
            ((MainActivity)Activity).DrawerLayout.CloseDrawers();
            // The screen switch happens only after the drawer close call plus a 250 ms pause.
            await Task.Delay(TimeSpan.FromMilliseconds(250));

            switch (itemId)
            {
                case Resource.Id.nav_configuracoes: ViewModel.ShowViewModelAndroid(typeof(ConfiguracoesViewModel)); break;
                case Resource.Id.nav_pesquisa: ViewModel.ShowViewModelAndroid(typeof(SelecaoOSViewModel)); break;
                case Resource.Id.nav_programacao: ViewModel.ShowViewModelAndroid(typeof(OperacoesProgramadasViewModel)); break;
                case Resource.Id.nav_dispositivos: ViewModel.ShowViewModelAndroid(typeof(ServidorBluetoothViewModel)); break;
                case Resource.Id.nav_atualizacao: BaixaAtualizacaoApp(); break;
                // The same menu entry opens the manual consult for leaders and the start/stop
                // consult for everyone else.
                case Resource.Id.nav_consulta_boletins:
                    if (SessaoUsuario<Usuario>.Usuario.IsLider)
                        ViewModel.ShowViewModelAndroid(typeof(ConsultaApontamentoManualViewModel));
                    else
                        ViewModel.ShowViewModelAndroid(typeof(ConsultaApontamentoStartStopViewModel));
                    break;
                case Resource.Id.nav_upload_boletins: UploadBoletins(); break;
                case Resource.Id.nav_logout: Logout(); break;
            }

        }

        /// <summary>
        /// Runs as `async void`, so every failure has to be caught here. The catches close the
        /// loader and show a dialog. A `WebException` gets the fixed no-internet message; any other
        /// exception shows its own message.
        /// </summary>
        private async void UploadBoletins()
        {
            CarregamentoAndroid carregamento = new CarregamentoAndroid(Activity);
            try
            {
                int quantidade = _boletimColheitaService.ContaBoletinsParaUpload();

                // With nothing pending, an alert is shown and the method returns before any loader
                // or connectivity check.
                if (quantidade == 0)
                {
                    new DialogAlertaAndroid().Abre(GetText(Resource.String.app_title), GetText(Resource.String.message_upload_vazio));
                    return;
                }

                if (CrossConnectivity.Current.IsConnected)
                {
                    carregamento.Inicia(GetText(Resource.String.message_carregando), GetText(Resource.String.message_upload_boletins));

                    // The upload runs on a thread pool thread so the UI thread stays free while
                    // the loader is shown.
                    await Task.Run(() => {
                    _boletimColheitaService.FazUploadDosBoletins();
                    });

                    carregamento.Finaliza();
                    // The success dialog's callback refreshes the consult screen currently shown,
                    // if it is one of the two consult types. It finds the fragment by the tag
                    // equal to the view model's full type name, and the null-conditional call
                    // skips the refresh when no such fragment is found.
                    new DialogSucessoAndroid().Abre(GetText(Resource.String.button_sucesso).ToUpper(), GetText(Resource.String.message_upload_sucesso), () =>
                    {
                        var mainActivity = ((MainActivity)Activity);
                        if (ViewModel.CurrentViewModelType != null)
                        {
                            if (ViewModel.CurrentViewModelType.Equals(typeof(ConsultaApontamentoManualViewModel)))
                            {
                                var fragment = (ConsultaApontamentoManualFragment)mainActivity.SupportFragmentManager.FindFragmentByTag(typeof(ConsultaApontamentoManualViewModel).FullName);
                                fragment?.ViewModel.PreenchePagina();
                            }
                            else if (ViewModel.CurrentViewModelType.Equals(typeof(ConsultaApontamentoStartStopViewModel)))
                            {
                                var fragment = (ConsultaApontamentoStartStopFragment)mainActivity.SupportFragmentManager.FindFragmentByTag(typeof(ConsultaApontamentoStartStopViewModel).FullName);
                                fragment?.ViewModel.PreenchePagina();
                            }
                        }                      
                    });
                    // Runs right after the dialog opens, not after its callback. The title is set
                    // to zero directly instead of being recounted.
                    SetQuantidadeBoletinsPendentes(0);
                }
                else
                    UploadBoletinsViaBluetooth();

            }
            catch(WebException exception)
            {
                System.Console.WriteLine(exception.StackTrace);
                System.Console.WriteLine(exception.Message);
                carregamento.Finaliza();
                new DialogAlertaAndroid().Abre(GetText(Resource.String.app_title), GetText(Resource.String.message_sem_conexao_internet));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine(ex.Message);
                carregamento.Finaliza();
                new DialogAlertaAndroid().Abre(GetText(Resource.String.app_title), ex.Message);
            }
            
        }

        /// <summary>
        /// Rebuilds the upload item's title from the resource text plus the count in parentheses.
        /// For example, a count of 3 gives "&lt;text&gt; (3)". `Invalidate` then redraws the
        /// drawer.
        /// </summary>
        private void SetQuantidadeBoletinsPendentes(int quantidade)
        {
            IMenu menu = _navigationView.Menu;
            IMenuItem acessoUploadBoletins = menu.FindItem(Resource.Id.nav_upload_boletins);
            String title = GetText(Resource.String.text_upload_boletins);
            title += " (" + quantidade + ")";
            acessoUploadBoletins.SetTitle(title);
            _navigationView.Invalidate();
        }

        /// <summary>
        /// Bluetooth upload path. If the adapter is off, it requests enabling with
        /// `HabilitarBluetoothUpload` and stops; the result handler calls this method again.
        /// Otherwise it connects when `Desconectado`, and sends only once the client reports
        /// `Conectado`. If the connection ends in any other status, for example after the user
        /// cancels, the method ends without a message.
        /// </summary>
        private async void UploadBoletinsViaBluetooth()
        {
            IList<BoletimColheita> boletins = _boletimColheitaService.ListaBoletinsParaUpload();

            if (_bluetoothAdapter == null)
                _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            if (_bluetoothCliente == null)
                _bluetoothCliente = BluetoothCliente.Instance;

            RegistraBluetoothReceiver();

            if (!_bluetoothAdapter.IsEnabled)
            {
                var turnOn = new Intent(BluetoothAdapter.ActionRequestEnable);
                StartActivityForResult(turnOn, HabilitarBluetoothUpload);
            }
            else
            {
                // A discoverability request is shown only when the adapter is not already
                // connectable and discoverable and the client is neither connected nor sending.
                if (_bluetoothAdapter.ScanMode != ScanMode.ConnectableDiscoverable)
                {
                    if (!_bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado))
                    {
                        if (!_bluetoothCliente.Status.Equals(StatusBluetoothType.EnviandoDados))
                            HabilitaVisualizacaoBluetooth();
                    }
                        
                }

                CarregamentoAndroid carregamento = new CarregamentoAndroid(Activity);

                try
                {
                    // Passed to the loader as its cancel action, so the user can abort the wait
                    // for the server.
                    Action actionCancelamentoConexao = () => {
                        _bluetoothCliente.CancelaConexao();
                    };

                    if (_bluetoothCliente.Status.Equals(StatusBluetoothType.Desconectado))
                    {
                        carregamento.Inicia(Activity.GetText(Resource.String.message_aguardando_servidor), actionCancelamentoConexao);
                        await _bluetoothCliente.Conecta();
                        carregamento.Finaliza();
                    }

                    if (_bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado))
                    {
                        carregamento.Inicia(GetText(Resource.String.message_enviando_arquivo));

                        // The whole database file is read into memory and sent as one byte array.
                        byte[] arquivoBancoDados = File.ReadAllBytes(ControleArquivoBanco.Instance.Path);

                        _bluetoothCliente.EnviaApontamentos(arquivoBancoDados);

                        // Pending marks are cleared only after `EnviaApontamentos` returns without
                        // throwing. A failure skips this step and goes to the catch, so the
                        // bulletins stay pending.
                        _boletimColheitaService.RemovePendenciasDeUpload();

                        carregamento.Finaliza();
                        new DialogSucessoAndroid().Abre(GetText(Resource.String.button_sucesso).ToUpper(), GetText(Resource.String.message_upload_sucesso));
                        SetQuantidadeBoletinsPendentes(0);
                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.Message);
                    System.Console.WriteLine(exception.StackTrace);
                    carregamento.Finaliza();
                    new DialogAlertaAndroid().Abre(GetText(Resource.String.app_title), exception.Message);
                }
            }
        }

        /// <summary>
        /// Picks the update source the same way the upload does: the hub when connectivity reports
        /// a connection, otherwise Bluetooth.
        /// </summary>
        private void BaixaAtualizacaoApp()
        {
            if (CrossConnectivity.Current.IsConnected)         
                BaixaAtualizacaoViaHub();        
            else           
                BaixaAtualizacaoViaBluetooth();
        }

        /// <summary>
        /// Bluetooth update path, with the same enable, discoverable and connect steps as the
        /// upload path but resumed through `HabilitarBluetooth`. Once connected, it sends the APK
        /// request, awaits the file size, then downloads with a determinate progress bar sized to
        /// that byte count.
        /// </summary>
        private async void BaixaAtualizacaoViaBluetooth()
        {
            if (_bluetoothAdapter == null)
                _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            if (_bluetoothCliente == null)
                _bluetoothCliente = BluetoothCliente.Instance;

            RegistraBluetoothReceiver();

            if (!_bluetoothAdapter.IsEnabled)
            {
                var turnOn = new Intent(BluetoothAdapter.ActionRequestEnable);
                StartActivityForResult(turnOn, HabilitarBluetooth);
            }
            else
            {
                if (_bluetoothAdapter.ScanMode != ScanMode.ConnectableDiscoverable)
                {
                    if (!_bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado))
                    {
                        if (!_bluetoothCliente.Status.Equals(StatusBluetoothType.EnviandoDados))
                            HabilitaVisualizacaoBluetooth();
                    }

                }
                CarregamentoAndroid carregamento = new CarregamentoAndroid(Activity);

                try
                {
                    Action actionCancelamentoConexao = () => {
                        _bluetoothCliente.CancelaConexao();
                    };

                    if (_bluetoothCliente.Status.Equals(StatusBluetoothType.Desconectado))
                    {
                        carregamento.Inicia(Activity.GetText(Resource.String.message_aguardando_servidor), actionCancelamentoConexao);
                        await _bluetoothCliente.Conecta();
                        carregamento.Finaliza();
                    }

                    if (_bluetoothCliente.Status.Equals(StatusBluetoothType.Conectado))
                    {
                        carregamento.Inicia(GetText(Resource.String.message_verificando_atualizacao));

                        await Task.Run(()=> {
                            // The request type enum is sent as its integer value.
                            _bluetoothCliente.EnviaRequiscao((int)TipoMensagemType.SolicitaAtualizacaoAPK);

                        });                    

                        int tamanhoDaApk = await _bluetoothCliente.GetTamanhoDoArquivo();

                        carregamento.Finaliza();
                        // Kept in a field rather than a local so that the catch below can close
                        // this progress bar as well.
                        _carregamentoDeterminado = new CarregamentoDeterminado(Activity);
                        _carregamentoDeterminado.Inicia(GetText(Resource.String.message_carregando), GetText(Resource.String.message_baixando_atualizacao), tamanhoDaApk, actionCancelamentoConexao);

                        byte[] apk = null;

                        await Task.Run(() => {
                            apk = _bluetoothCliente.BaixaAtualizacaoApk(tamanhoDaApk, _carregamentoDeterminado);

                        });

                        // Only a download whose length exactly matches the announced size is
                        // saved, under the fixed APK name. A null or short array throws, and the
                        // catch turns that into an alert titled with the Bluetooth title.
                        if (apk != null && apk.Length == tamanhoDaApk)
                        {
                            var atualizacaoAppService = new AtualizacaoAppAndroidService();
                            atualizacaoAppService.SalvaAtualizacao(apk, "DRATEVIK_ApontamentoColheita.apk");
                        }
                        else
                            throw new Exception(GetText(Resource.String.message_erro_baixar_atualizacao));

                        _carregamentoDeterminado.Finaliza();                       

                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.Message);
                    System.Console.WriteLine(exception.StackTrace);
                    carregamento.Finaliza();
                    // Null-conditional because this progress bar is created only after the size is
                    // read. An earlier failure leaves the field unset on a first run.
                    _carregamentoDeterminado?.Finaliza();
                    new DialogAlertaAndroid().Abre(GetText(Resource.String.title_bluetooth), exception.Message);
                }
            }
        }

        private void RegistraBluetoothReceiver()
        {
            // um só receiver por tela; OnDestroyView o remove
            if (_bluetoothReceiver != null)
                return;

            // The same receiver instance is registered with two separate filters so that it gets
            // both disconnect actions. `OnDestroyView` removes it with a single unregister call.
            _bluetoothReceiver = new BluetoothReceiver(this);
            var filtroDesconectado = new IntentFilter(BluetoothDevice.ActionAclDisconnected);
            Activity.RegisterReceiver(_bluetoothReceiver, filtroDesconectado);

            var filtroPedidoDesconexao = new IntentFilter(BluetoothDevice.ActionAclDisconnectRequested);
            Activity.RegisterReceiver(_bluetoothReceiver, filtroPedidoDesconexao);
        }

        /// <summary>
        /// Opens the system request to make this device discoverable for 300 seconds.
        /// </summary>
        private void HabilitaVisualizacaoBluetooth()
        {
            Intent discoverableIntent = new Intent(BluetoothAdapter.ActionRequestDiscoverable);
            discoverableIntent.PutExtra(BluetoothAdapter.ExtraDiscoverableDuration, 300);
            StartActivity(discoverableIntent);
        }

        /// <summary>
        /// Ignores every request code except the two Bluetooth enable codes. A result other than OK
        /// shows the enable-failure alert instead of resuming.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode == HabilitarBluetooth || requestCode == HabilitarBluetoothUpload)
            {
                // retoma o pedido que aguardava o Bluetooth: envio dos boletins ou atualização
                if (resultCode == (int)Result.Ok && requestCode == HabilitarBluetoothUpload)
                    UploadBoletinsViaBluetooth();
                else if (resultCode == (int)Result.Ok)
                    BaixaAtualizacaoViaBluetooth();
                else
                    new DialogAlertaAndroid().Abre(GetText(Resource.String.app_title), Resources.GetString(Resource.String.message_erro_habilitar_bluetooth));
            }
        }      

        /// <summary>
        /// Asks for confirmation first; "no" just closes the dialog. On "yes", the download runs on
        /// a thread pool thread behind a loader whose cancel action cancels the token.
        /// </summary>
        private void BaixaAtualizacaoViaHub()
        {
            var carregamento = new CarregamentoAndroid(Activity);
            var dialogConfirmacao = new DialogConfirmacaoAndroid();
            dialogConfirmacao.SetClickBotaoNao(() =>
            {
                dialogConfirmacao.Finaliza();
            });

            dialogConfirmacao.SetClickBotaoSim(async () =>
            {
                var atualizacaoAppService = new AtualizacaoAppAndroidService();
                var tokenSource = new CancellationTokenSource();
                var token = tokenSource.Token;

                carregamento.Inicia(GetText(Resource.String.message_carregando), GetText(Resource.String.message_baixando_atualizacao), () =>
                {
                    tokenSource.Cancel();
                });
                try
                {
                    // The token reaches only `Task.Run`, which checks it before the delegate
                    // starts; `BaixaAtualiza` itself is not given it. If the token is cancelled
                    // before the task starts, the await throws a cancellation exception, which the
                    // catch below reports in an error dialog.
                    await Task.Run(() =>
                    {
                        atualizacaoAppService.BaixaAtualiza("DRATEVIK_ApontamentoColheita.apk", "com.dratevik.apontamentocolheita");
                    }, token);
                    carregamento.Finaliza();
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.Message);
                    System.Console.WriteLine(exception.StackTrace);
                    carregamento.Finaliza();
                    new DialogErroAndroid().Abre(GetText(Resource.String.title_baixar_atualizacao), exception.Message);
                }

            });

            dialogConfirmacao.Abre(GetText(Resource.String.app_name), GetText(Resource.String.message_deseja_baixar_atualizacao));
        }

        /// <summary>
        /// After confirmation, logs out through the service, then opens the login activity and
        /// finishes this activity.
        /// </summary>
        private void Logout()
        {
            var dialogConfirmacao = new DialogConfirmacaoAndroid();
            dialogConfirmacao.SetClickBotaoNao(() =>
            {
                dialogConfirmacao.Finaliza();
            });

            dialogConfirmacao.SetClickBotaoSim(() => {             

                UsuarioService usuarioService = new UsuarioService();
                usuarioService.Logout();

                Intent i = new Intent(Activity, typeof(BaseLoginActivity));
                // `SetFlags` replaces any existing flags with `NoHistory`, so the login activity
                // is not kept in the history once the user leaves it.
                i.SetFlags(ActivityFlags.NoHistory);
                StartActivity(i);
                Activity.Finish();

            });

            dialogConfirmacao.Abre(GetText(Resource.String.app_name), GetText(Resource.String.message_confirmar_logout));
        }

        /// <summary>
        /// Called by `BluetoothReceiver` after it cancels a connected client, to tell the user the
        /// connection was dropped.
        /// </summary>
        private void InformaCancelamentoConexao()
        {
            new DialogAlertaAndroid().Abre(GetText(Resource.String.app_title), Activity.GetText(Resource.String.message_conexao_cancelada));
        }
    }
}

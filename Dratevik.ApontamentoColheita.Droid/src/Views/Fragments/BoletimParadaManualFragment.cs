/*
 * Lists the BoletimParada entries of the shared BoletimApontamento inside
 * ApontamentoManualTabActivity and clears them on request through the MvvmCross messenger.
 * OnCreateView subscribes to ResetListMessage, binds the layout and sets up the RecyclerView,
 * attaching touch gestures only while the BoletimApontamento hasn't been sent to the server.
 * OnResume points the view model back at the shared list. A reset message with ResetList set asks
 * for confirmation before an empty collection is swapped in and a follow-up message is published.
 * The subscription lasts from OnCreateView until OnDestroyView.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.Visibility;
using Android.Support.V7.Widget.Helper;
using Android.Support.V7.Widget;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [Register("dratevik.apontamentocolheita.droid.views.fragments.BoletimParadaManualFragment")]
    public class BoletimParadaManualFragment : MvxFragment<BoletimParadaManualViewModel>
    {
        /// <summary>
        /// Keeps the messenger subscription alive, because MvvmCross holds subscribers weakly by
        /// default. Disposing the token unsubscribes.
        /// </summary>
        private MvxSubscriptionToken _token;
        public MvxRecyclerView recyclerView;
        private IMvxMessenger _messenger;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            _messenger = Mvx.Resolve<IMvxMessenger>();
            // Subscribed before the view is inflated, so a message can arrive before recyclerView
            // is assigned; the handler only touches the view model.
            _token = _messenger.Subscribe<ResetListMessage>(OnResetListMessage);
            var view = this.BindingInflate(Resource.Layout.fragment_boletim_manual_list, null);
            var activity = (ApontamentoManualTabActivity) this.Activity;
            // Only the child-to-parent link is set; this fragment does not register its view model
            // with the host's.
            base.ViewModel.ViewModelPai = activity.ViewModel;
            recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.mvxrv_boletim_manual_recycler);

            if (recyclerView != null)
            {
                recyclerView.HasFixedSize = true;
                var layoutManager = new LinearLayoutManager(Activity);
                recyclerView.SetLayoutManager(layoutManager);
                var adapter = new BoletimParadaAdapter(BindingContext as IMvxAndroidBindingContext);
                recyclerView.Adapter = adapter;

                if(!ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor)
                {
                    // Unlike the insumo lists, this callback gets the host activity and the static
                    // ListaBoletinsParada itself rather than the view model's collection.
                    ItemTouchHelper.Callback callback = new SimpleItemTouchHelperCallback<BoletimParada>(recyclerView.GetAdapter(), ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada, activity);
                    ItemTouchHelper touchHelper = new ItemTouchHelper(callback);
                    touchHelper.AttachToRecyclerView(recyclerView);
                    recyclerView.SetItemAnimator(new DefaultItemAnimator());
                }
            }

            return view;
        }

        public override void OnResume() {
            base.OnResume();
            // Reassigned on every resume, so the view model again shows the shared collection and
            // replaces any collection set in between, such as the empty one a confirmed reset
            // assigns.
            base.ViewModel.BoletinsParada = ApontamentoManualTabViewModel.BoletimApontamento.ListaBoletinsParada;
        }

        private void OnResetListMessage(ResetListMessage resetListMessage) {
            // Messages with ResetList false are ignored, and that includes the one this handler
            // publishes itself, so confirming does not reopen the dialog here.
            if (resetListMessage.ResetList) {
                var dialogConfirmacao = new DialogConfirmacaoAndroid();
                dialogConfirmacao.SetClickBotaoSim(() =>
                {
                    // Only the view model's reference changes; ListaBoletinsParada on the shared
                    // BoletimApontamento is left as it was.
                    base.ViewModel.BoletinsParada = new System.Collections.ObjectModel.ObservableCollection<BoletimParada>();
                    // The follow-up carries ResetList false and the same Equip, so subscribers can
                    // tell a confirmed reset apart from the original request.
                    ResetListMessage message = new ResetListMessage(this, false, resetListMessage.Equip);
                    _messenger.Publish(message);
                });

                dialogConfirmacao.SetClickBotaoNao(() =>
                {
                    // Declining only closes the dialog and leaves the list unchanged.
                    dialogConfirmacao.Finaliza();
                });

                dialogConfirmacao.Abre(this.GetText(Resource.String.sim), this.GetText(Resource.String.nao));
            }
        }

        public override void OnDestroyView() {
            base.OnDestroyView();
            // Pairs with the Subscribe in OnCreateView, so subscriptions don't pile up when the
            // view is re-created.
            _token.Dispose();
        }
    }
}

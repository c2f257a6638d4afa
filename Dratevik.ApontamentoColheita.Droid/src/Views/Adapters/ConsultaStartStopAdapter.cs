/*
 * Recycler adapter for a timeline of BoletimColheita items, where stop items (IsBoletimParada) and
 * other items get different markers and card colors. OnBindViewHolder loads each item's linked
 * stops and shows its clock span minus their total. For items already sent, it wires the upload
 * icon to a resend confirmation. Click handlers are tracked per ImageView in _handlersUpload, so
 * rebinding a recycled row swaps the handler instead of stacking it. Confirming resends through
 * FazUploadDoBoletim on a worker thread, and the static opened flag allows one dialog at a time.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Github.Vipulasri.Timelineview;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class ConsultaStartStopAdapter : MvxRecyclerAdapter
    {
        private BoletimColheitaService _boletimColheitaService;
        private BoletimParadaService _boletimParadaService;
        private Context _context;
        private AlertDialog.Builder _alertDialogBuilder;
        /// <summary>
        /// Maps each upload icon to the handler last attached to it; keys are the recycled views
        /// and entries are removed on rebind, so there is at most one entry per view.
        /// </summary>
        private Dictionary<View, EventHandler> _handlersUpload = new Dictionary<View, EventHandler>();

        private static bool opened = false;

        public ConsultaStartStopAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            _boletimColheitaService = new BoletimColheitaService();
            // Captured once at construction; dialogs, drawables and color lookups use this
            // activity even if the current one changes later.
            _context = CrossCurrentActivity.Current.Activity;
            _boletimParadaService = new BoletimParadaService();
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            BoletimColheita boletimColheita = (BoletimColheita)GetItem(position);

            // Codigo.Value throws when the code is null, so each item must already have one.
            IList<BoletimParada> boletinsParada = _boletimParadaService.ListaPorCodigoBoletimColheita(boletimColheita.Codigo.Value);

            AppCompatTextView tvDuracaoTotal = holder.ItemView.FindViewById<AppCompatTextView>(Resource.Id.tv_adapter_duracao_total);
            TimelineView timelineView = holder.ItemView.FindViewById<TimelineView>(Resource.Id.timeline);
            TextView tvDuracaoParada = holder.ItemView.FindViewById<TextView>(Resource.Id.tv_adapter_info_parada);
            CardView clFundo = holder.ItemView.FindViewById<CardView>(Resource.Id.cl_fundo);
            ImageView ivInsumo = holder.ItemView.FindViewById<ImageView>(Resource.Id.iv_insumo);
            ImageView ivUpload = holder.ItemView.FindViewById<ImageView>(Resource.Id.iv_upload);

            // Stop items get the attention marker, the background_card_vermelho card color and
            // their ObjParada text; others get the start/stop marker and background_card_verde.
            if (_boletimColheitaService.IsBoletimParada(boletimColheita))
            {
                timelineView.SetMarker(VectorDrawableUtils.GetDrawable(_context, Resource.Drawable.ic_attention_timeline, Resource.Color.colorPrimary));
                clFundo.SetCardBackgroundColor((int)new Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.background_card_vermelho)));
                tvDuracaoParada.Text = ((BoletimParada)boletimColheita).ObjParada.ToString();

                // The input icon is set on both branches, so a recycled row never keeps the state
                // of an earlier item.
                if (_boletimParadaService.HasInsumo((BoletimParada)boletimColheita))
                {
                    ivInsumo.Visibility = ViewStates.Visible;
                }
                else
                {
                    ivInsumo.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                ivInsumo.Visibility = ViewStates.Gone;
                clFundo.SetCardBackgroundColor((int)new Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.background_card_verde)));
                timelineView.SetMarker(Android.Support.V4.Content.ContextCompat.GetDrawable(_context,Resource.Drawable.ic_start_stop_timeline), Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.colorPrimary));
            }

            DateTime fimOperacao = ((BoletimParada)boletimColheita).DataHoraFimOperacao.Value;
            DateTime iniOperacao = ((BoletimParada)boletimColheita).DataHoraIniOperacao.Value;

            // The item's own span is end minus start; both times must be set or .Value throws.
            TimeSpan duracao =  fimOperacao.Subtract(iniOperacao);

            TimeSpan totalDuracaoParada = new TimeSpan(0, 0, 0);

            if (boletinsParada != null && boletinsParada.Count > 0)
            {
                // Side effect: the item's ListaBoletinsParada is replaced with the loaded stops on
                // every bind.
                boletimColheita.ListaBoletinsParada = new ObservableCollection<BoletimParada>(boletinsParada);

                // Sums each linked stop, e.g. a 06:00–14:00 item with stops of 00:30 and 00:20
                // shows 07:10.
                foreach (BoletimParada boletimParada in boletimColheita.ListaBoletinsParada)
                {
                    TimeSpan totalParada = boletimParada.DataHoraFimOperacao.Value.Subtract(boletimParada.DataHoraIniOperacao.Value);

                    totalDuracaoParada = totalDuracaoParada.Add(totalParada);
                }
            }

            duracao = duracao.Subtract(totalDuracaoParada);

            // hh\:mm prints only the Hours and Minutes components, so whole days in the span are
            // not shown.
            tvDuracaoTotal.Text = duracao.ToString(@"hh\:mm");

            // Row views are rebound for other positions; without removing the earlier lambda, one
            // tap would run handlers for every item the view had shown, and the first to run would
            // open the dialog for a stale item.
            EventHandler handlerAnterior;
            if (_handlersUpload.TryGetValue(ivUpload, out handlerAnterior))
            {
                ivUpload.Click -= handlerAnterior;
                _handlersUpload.Remove(ivUpload);
            }

            if (((BoletimParada)boletimColheita).FoiEnviadoParaOServidor)
            {
                ivUpload.Visibility = ViewStates.Visible;
                // The lambda captures this position's item, which is why it must be replaced on
                // each rebind.
                EventHandler handlerUpload = (object sender, EventArgs args) => {
                    AbreDialogReenviar(boletimColheita);
                };
                _handlersUpload[ivUpload] = handlerUpload;
                ivUpload.Click += handlerUpload;
            }
            else 
            {
                // Unsent items hide the icon; no handler stays attached because any earlier one
                // was removed above.
                ivUpload.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Opens the confirm-resend dialog unless one is already open. The flag is cleared by the
        /// two buttons and by cancelling the dialog (Back or a touch outside it).
        /// </summary>
        private void AbreDialogReenviar(BoletimColheita boletimColheita)
        {
            if (opened)
            {
                return;
            }
            else { opened = true; }

            _alertDialogBuilder = new AlertDialog.Builder(_context);

            // Inflating needs an Activity, so _context must be one or this cast throws.
            View popUpView = ((Activity)_context).LayoutInflater.Inflate(Resource.Layout.pop_up_reenviar_apontamento, null);

            _alertDialogBuilder.SetView(popUpView);
            var dialog = _alertDialogBuilder.Create();

            Button btnSim = popUpView.FindViewById<Button>(Resource.Id.bt_sim);
            Button btnNao = popUpView.FindViewById<Button>(Resource.Id.bt_cancela_reenvio_apontamento);

            // Yes starts the resend, which runs until its first await, then dismisses the dialog
            // and clears the flag.
            btnSim.Click += (object sender, EventArgs args) =>
            {
                ReenviarApontamento(boletimColheita);
                dialog.Dismiss();
                opened = false; 
            };

            btnNao.Click += (object sender, EventArgs args) =>
            {
                dialog.Dismiss();
                opened = false;
            };

            dialog.CancelEvent += (object sender, EventArgs args) =>
            {
                opened = false;
            };

            dialog.Show();
        }

        /// <summary>
        /// async void: nothing can await it, so every failure is caught here and shown in an alert
        /// dialog.
        /// </summary>
        private async void ReenviarApontamento(BoletimColheita boletimColheita)
        {
            CarregamentoAndroid carregamento = new CarregamentoAndroid(_context);

            try
            {
                carregamento.Inicia(_context.GetText(Resource.String.text_loading_title), _context.GetText(Resource.String.text_loading_message));

                // The upload runs on a thread-pool thread; the rest resumes on the caller's
                // synchronization context.
                await Task.Run(() =>
                {
                    _boletimColheitaService.FazUploadDoBoletim(boletimColheita);
                });

                // The loading indicator is closed on each path before a result dialog opens.
                carregamento.Finaliza();

                DialogSucessoAndroid dialogSucesso = new DialogSucessoAndroid();
                dialogSucesso.Abre(_context.GetText(Resource.String.text_sucesso).ToUpper(), _context.GetText(Resource.String.text_enviado_com_sucesso), () => { });
                
            }
            catch (WebException excpt)
            {
                Console.WriteLine(excpt.StackTrace);
                Console.WriteLine(excpt.Message);

                carregamento.Finaliza();

                DialogAlertaAndroid dialogErro = new DialogAlertaAndroid();
                // Network failures get the fixed not-connected text; any other exception shows its
                // own message.
                dialogErro.Abre(_context.GetText(Resource.String.text_error), _context.GetText(Resource.String.error_nao_conectado));

            }
            catch (Exception excpt)
            {
                Console.WriteLine(excpt.StackTrace);
                Console.WriteLine(excpt.Message);

                carregamento.Finaliza();

                DialogAlertaAndroid dialogErro = new DialogAlertaAndroid();
                dialogErro.Abre(_context.GetText(Resource.String.text_error), excpt.Message);
            }
        }
    }
}

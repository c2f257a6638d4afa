/*
 * Expandable list adapter whose child rows each show one BoletimColheita. GetChildView lets the
 * base class build the row, then loads the item's FrenteOperacao, its BoletimParada stops and
 * their BoletimInsumo records through services created in the constructor. It fills in volume,
 * operation time and stop time, and sets two status icons. Operation time follows the front's
 * TipRegraCalculoDuracao rule: either clock span minus stops or the stored QtdDuracao. A private
 * resend path opens a confirmation dialog and runs FazUploadDoBoletim on a worker thread behind a
 * loading indicator, with the static opened flag allowing one dialog at a time.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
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
    public class ConsultaManualAdapter : BaseExpandableListAdapter
    {
        private BoletimParadaService _boletimParadaService;
        private BoletimColheitaService _boletimColheitaService;
        /// <summary>
        /// Used for inflation, text lookups and dialogs; AbreDialogReenviar casts it to Activity,
        /// so callers must pass an activity context.
        /// </summary>
        private Context _context;
        private BoletimInsumoService _boletimInsumoService;
        private FrenteOperacaoService _frenteOperacaoService;
        private AlertDialog.Builder _alertDialogBuilder;
        /// <summary>
        /// Static, so shared by every instance of this adapter: while true, AbreDialogReenviar
        /// returns without opening another dialog.
        /// </summary>
        private static bool opened = false;

        public ConsultaManualAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            _context = context;

            GroupTemplateId = Resource.Layout.group_item;
            ItemTemplateId = Resource.Layout.consulta_manual_child_item;

            _boletimInsumoService = new BoletimInsumoService();
            _boletimParadaService = new BoletimParadaService();
            _frenteOperacaoService = new FrenteOperacaoService();
            _boletimColheitaService = new BoletimColheitaService();
        }

        protected override LinearLayout GetLayoutChildView(View childView)
        {
            return childView.FindViewById<LinearLayout>(Resource.Id.cl_consulta_manual);            
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View rootView = base.GetChildView(groupPosition, childPosition, isLastChild, convertView, parent);

            TextView tvVolume = rootView.FindViewById<TextView>(Resource.Id.tv_manual_volume);
            TextView tvDuracaoOperacao = rootView.FindViewById<TextView>(Resource.Id.tv_manual_duracao_operacao);
            TextView tvDuracaoParada = rootView.FindViewById<TextView>(Resource.Id.tv_duracao_parada);
            ImageView ivInsumo = rootView.FindViewById<ImageView>(Resource.Id.iv_insumo);
            ImageView ivUpload = rootView.FindViewById<ImageView>(Resource.Id.iv_upload);
            // Hidden first so a recycled row does not keep the icon from an earlier item; it is
            // shown again only if a stop below has input records.
            ivInsumo.Visibility = ViewStates.Gone;

            BoletimColheita boletimColheita = (BoletimColheita)GetRawItem(groupPosition, childPosition);

            FrenteOperacao frenteOperacao = _frenteOperacaoService.BuscaPorCodigo(boletimColheita.CodigoFrenteOperacao);

            // Codigo.Value throws InvalidOperationException when the code is null, so every listed
            // item must already have one.
            IList<BoletimParada> boletinsParada = _boletimParadaService.ListaPorCodigoBoletimColheita(boletimColheita.Codigo.Value);

            // Formats with the pt-BR culture and the N specifier, e.g. 1234.5 becomes "1.234,50";
            // a null volume shows "0".
            tvVolume.Text = boletimColheita.VlrVolumeApontado != null ? boletimColheita.VlrVolumeApontado.Value.ToString("N", System.Globalization.CultureInfo.CreateSpecificCulture("pt-BR")) : "0";

            TimeSpan totalDuracaoParada = new TimeSpan(0, 0, 0);

            if (boletinsParada != null && boletinsParada.Count > 0)
            {
                // Side effect: the item's ListaBoletinsParada is replaced with a fresh collection
                // of the loaded stops on each call.
                boletimColheita.ListaBoletinsParada = new ObservableCollection<BoletimParada>(boletinsParada);

                foreach (BoletimParada boletimParada in boletimColheita.ListaBoletinsParada)
                {
                    // Each stop adds end minus start, e.g. stops 08:00–08:30 and 10:00–10:15 total
                    // 00:45; both times must be set or .Value throws.
                    TimeSpan duracao = boletimParada.DataHoraFimOperacao.Value.Subtract(boletimParada.DataHoraIniOperacao.Value);

                    totalDuracaoParada = totalDuracaoParada.Add(duracao);

                    IList<BoletimInsumo> boletins = _boletimInsumoService.ListaBoletinsPorBoletimParada(boletimParada.Codigo.Value);

                    if (boletins != null && boletins.Count > 0)
                    {
                        if (!ivInsumo.Visibility.Equals(ViewStates.Visible))
                        {
                            ivInsumo.Visibility = ViewStates.Visible;
                        }
                    }
                }
            }

            // Rule "R" uses the clock span minus all stops, e.g. 07:00–12:00 with 00:45 of stops
            // gives 04:15.
            if (frenteOperacao.TipRegraCalculoDuracao.Equals("R"))
            {
                TimeSpan duracaoOperacao = boletimColheita.DataHoraFimOperacao.Value.Subtract(boletimColheita.DataHoraIniOperacao.Value);

                duracaoOperacao = duracaoOperacao.Subtract(totalDuracaoParada);

                // hh\:mm prints only the Hours and Minutes components, so whole days in the span
                // are not shown.
                tvDuracaoOperacao.Text = duracaoOperacao.ToString(@"hh\:mm");
            }
            else
            {
                if (boletimColheita.QtdDuracao != null)
                {
                    // Any other rule reads QtdDuracao as hours, e.g. 1.5 gives 01:30; a null value
                    // shows 00:00.
                    TimeSpan duracaoOperacao = TimeSpan.FromHours(Convert.ToDouble(boletimColheita.QtdDuracao.Value));

                    tvDuracaoOperacao.Text = duracaoOperacao.ToString(@"hh\:mm");
                }
                else
                {
                    tvDuracaoOperacao.Text = "00:00";
                }
            }

            tvDuracaoParada.Text = totalDuracaoParada.ToString(@"hh\:mm");

            // The upload icon appears only for items already sent to the server.
            if (boletimColheita.FoiEnviadoParaOServidor)
            {
                ivUpload.Visibility = ViewStates.Visible;
            }
            else
            {
                ivUpload.Visibility = ViewStates.Gone;
            }

            return rootView;
        }

        private void AbreDialogReenviar(BoletimColheita boletimColheita)
        {
            if (opened)
            {
                return;
            }
            else { opened = true; }

            // A new builder and view are made on every call, so each dialog has its own buttons
            // and handlers.
            _alertDialogBuilder = new AlertDialog.Builder(_context);

            // Inflating needs an Activity; a non-activity context makes this cast throw
            // InvalidCastException.
            View popUpView = ((Activity)_context).LayoutInflater.Inflate(Resource.Layout.pop_up_reenviar_apontamento, null);

            _alertDialogBuilder.SetView(popUpView);
            var dialog = _alertDialogBuilder.Create();

            Button btnSim = popUpView.FindViewById<Button>(Resource.Id.bt_sim);
            Button btnNao = popUpView.FindViewById<Button>(Resource.Id.bt_cancela_reenvio_apontamento);

            // Yes starts the resend, which runs until its first await and then returns here,
            // before the dialog is hidden and the flag cleared.
            btnSim.Click += (object sender, EventArgs args) =>
            {
                ReenviarApontamento(boletimColheita);
                dialog.Hide();
                opened = false;
            };

            btnNao.Click += (object sender, EventArgs args) =>
            {
                dialog.Hide();
                opened = false;
            };

            dialog.Show();
        }

        /// <summary>
        /// async void: the caller cannot await it, so every failure is caught here and reported in
        /// a dialog.
        /// </summary>
        private async void ReenviarApontamento(BoletimColheita boletimColheita)
        {
            CarregamentoAndroid carregamento = new CarregamentoAndroid(_context);

            try
            {
                carregamento.Inicia(_context.GetText(Resource.String.text_loading_title), _context.GetText(Resource.String.text_loading_message));

                // The upload runs on a thread-pool thread; the rest resumes on the caller's
                // synchronization context, where the dialogs are shown.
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
                // A WebException is reported with the fixed not-connected text, not its own
                // message; any other exception shows its message.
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

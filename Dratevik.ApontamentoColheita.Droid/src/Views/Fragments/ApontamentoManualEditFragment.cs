/*
 * Builds the edit screen for a manual entry inside ApontamentoManualTabActivity. It links its view
 * model to the activity's view model in both directions, inflates a bound layout and wires click
 * handlers onto text fields. Most fields open a selection dialog through
 * AbreDialogListaSimplesSelecao or AbreDialogListaAgrupadaSelecao, then bind that dialog's list
 * items, item tap and search query to the matching collection, command and filter on
 * ApontamentoManualEditViewModel. The date field opens a DatePickerDialog whose result reaches
 * both the text field and ViewModel.DataOperacao through OnDateSet, and the operator list opens
 * only once that date is set. OnTimeIniSet writes a start time into the view model's Boletim as a
 * BoletimParada and refreshes worked hours, plus the parent summary when an end time exists.
 */
using System;
using Akamud.Numericedittext;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.MobileFramework.Droid.Views.Dialogs;
using Android.Support.V7.Widget;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [Register("dratevik.apontamentocolheita.droid.views.fragments.ApontamentoManualEditFragment")]
    public partial class ApontamentoManualEditFragment : MvxFragment<ApontamentoManualEditViewModel>
    {
        /// <summary>
        /// Kept as a field so OnDateSet, which runs later as the picker callback, can write the
        /// chosen date back into this text box.
        /// </summary>
        private EditText _datePickerText;
        /// <summary>
        /// Root view inflated in OnCreateView; every FindViewById lookup below searches inside it,
        /// and it is what OnCreateView returns.
        /// </summary>
        private View _view;



        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; the fragment returns its own bound layout held in
            // _view instead.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Carregamento gets an Android object built on the host activity, set before any other
            // view model call below.
            ViewModel.Carregamento = new CarregamentoAndroid(Activity);

            // The cast throws InvalidCastException if any other activity type hosts this fragment;
            // the two assignments after it link child and parent view models both ways before the
            // layout is inflated and bound.
            var actTab = (ApontamentoManualTabActivity)Activity;
            ViewModel.ViewModelPai = actTab.ViewModel;
            actTab.ViewModel.TabApontamentoViewModel = ViewModel;

            // BindingInflate inflates the layout and applies its bindings against this fragment's
            // ViewModel; the null root means the view is not attached to container here.
            this._view = this.BindingInflate(Resource.Layout.ApontamentoManualEditContent, null);

            // Each selection field gets only a Click handler; the handler opens a dialog, and the
            // chosen value comes back through the view model command bound inside that dialog.
            var editTextTurno = _view.FindViewById<AppCompatEditText>(Resource.Id.text_caixa_combo_turno);
            editTextTurno.Click += EditTextTurno_Click;

            var editTextFrenteOperacao = _view.FindViewById<AppCompatEditText>(Resource.Id.text_caixa_combo_frente_operacao);
            editTextFrenteOperacao.Click += EditTextFrenteOperacao_Click;

            var editTextOperador = _view.FindViewById<AppCompatEditText>(Resource.Id.text_caixa_combo_operador);
            editTextOperador.Click += EditTextOperador_Click;

            var editTextProdutoAplicado = _view.FindViewById<AppCompatEditText>(Resource.Id.edittext_item_produto_aplicado);
            editTextProdutoAplicado.Click += EditTextProduto_Click;

            var editTextProdutoAltoDestino = _view.FindViewById<AppCompatEditText>(Resource.Id.edittext_item_prod_alto_destino);
            editTextProdutoAltoDestino.Click += EditTextProdutoAnterior_Click;

            var editTextFornecAltoDestino = _view.FindViewById<AppCompatEditText>(Resource.Id.edittext_item_fornec_alto_destino);
            editTextFornecAltoDestino.Click += EditTextFornecedorAnterior_Click;

            AppCompatEditText editTextOperacaiAltoDestino = _view.FindViewById<AppCompatEditText>(Resource.Id.edittext_item_oper_alto_destino);
            editTextOperacaiAltoDestino.Click += EditTextOperacaoAnterior_Click;


            // maxSize is the sum of the field's allowed digits before and after the decimal point,
            // e.g. 5 before and 2 after give 7; it goes to Mask together with the N2 format and
            // the Double type.
            var dosageEditText = _view.FindViewById<NumericEditText>(Resource.Id.edittext_caixa_edit_dosagem);
            int maxSize = (dosageEditText.MaxDigitsAfterDecimal + dosageEditText.MaxDigitsBeforeDecimal);
            dosageEditText.AddTextChangedListener(new Mask(dosageEditText, "N2", Mask.TipoDados.Double, maxSize));

            // Same Mask setup, N2 format and Double type, applied to the percentage field.
            var porcentoalocanteEditText = _view.FindViewById<NumericEditText>(Resource.Id.edittext_caixa_edit_porcentoalocante);
            maxSize = (dosageEditText.MaxDigitsAfterDecimal + dosageEditText.MaxDigitsBeforeDecimal);
            porcentoalocanteEditText.AddTextChangedListener(new Mask(porcentoalocanteEditText, "N2", Mask.TipoDados.Double, maxSize));


            // Equipment uses the grouped dialog rather than the simple list one; see
            // EditTextEquipamento_Click.
            var labelEquipamentoEditText = _view.FindViewById<AppCompatEditText>(Resource.Id.text_caixa_combo_veiculo);
            labelEquipamentoEditText.Click += EditTextEquipamento_Click;

            _datePickerText = _view.FindViewById<EditText>(Resource.Id.text_caixa_edit_data);
            _datePickerText.Click += (sender, e) =>
            {
                // The picker starts on the stored operation date when there is one, otherwise on
                // today.
                DateTime cur = DateTime.Now;
                if (ViewModel.DataOperacao != null)
                {
                    cur = ViewModel.DataOperacao.Value;
                }
                // DatePickerDialog takes a zero-based month, so March (Month 3) is passed as 2;
                // the picked value arrives in OnDateSet.
                var dialog = new DatePickerDialog(Activity, OnDateSet, cur.Year, cur.Month - 1, cur.Day);
                dialog.Show();
            };

            // Called only after all handlers and masks are attached to the fields.
            ViewModel.PreenchePagina();

            // For TipAtividade "V" the dosage field's own hint is cleared and the TextInputLayout
            // shows the product-application label instead; Equals throws NullReferenceException if
            // OperacaoProgramada or its TipAtividade is null at this point.
            if (ViewModel.OperacaoProgramada.TipAtividade.Equals("V"))
            {
                var dosagem_Aplicada = _view.FindViewById<EditText>(Resource.Id.edittext_caixa_edit_dosagem);
                var text_dosagem = _view.FindViewById<Android.Support.Design.Widget.TextInputLayout>(Resource.Id.til_edit_dosagem);

                dosagem_Aplicada.Hint = string.Empty;
                text_dosagem.Hint = this.GetText(Resource.String.CampoParaAplicacaoDeProdutos);
            }

            return _view;
        }

        /// <summary>
        /// Updates the visible text and the view model in the same call, so the field and
        /// DataOperacao hold the same date.
        /// </summary>
        public void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Day first, e.g. day 5 of month 3 is shown as 05/03 followed by the four-digit year.
            _datePickerText.Text = e.Date.ToString("dd/MM/yyyy");

            ViewModel.DataOperacao = e.Date;
        }

        /// <summary>
        /// Sets the start time on the Boletim, which must be a BoletimParada or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void OnTimeIniSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {

            // Only today's date is taken from DateTime.Now; the time part comes from the picker.
            DateTime cur = DateTime.Now;

            // The string is parsed with the current culture, e.g. hour 7 and minute 5 append "
            // 7:5" to today's short date, giving 07:05 with zero seconds.
            cur = DateTime.Parse(cur.ToShortDateString() + " " + e.HourOfDay + ":" + e.Minute);

            ((BoletimParada)ViewModel.Boletim).DataHoraIniOperacao = cur;

            // Worked hours are recalculated after the start time is stored, so the calculation
            // sees the new value.
            ViewModel.SetHorasTrabalhadas();

            // The parent summary is refreshed only when an end time already exists; with just a
            // start time it is left as it is.
            if (((BoletimParada)ViewModel.Boletim).DataHoraFimOperacao.HasValue)
            {
                ViewModel.ViewModelPai.AtualizaSumario();
            }
        }

        /// <summary>
        /// Opens the grouped selection dialog; the lambda given as limpaFiltro empties
        /// FiltroEquipamento.
        /// </summary>
        private void EditTextEquipamento_Click(object sender, EventArgs e)
        {
            var viewTelaSelecao = AbreDialogListaAgrupadaSelecao(
                limpaFiltro: () => { ViewModel.FiltroEquipamento = string.Empty; }
            );

            // The returned dialog view is searched for the title, list and search view ids, so its
            // layout must contain all three.
            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_equipamento).ToUpper();

            var listaEquipamento = viewTelaSelecao.FindViewById<MvxExpandableListView>(Resource.Id.list_dialog_selecao_agrupada);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            // New bindings are created on each click against the new dialog's views: items come
            // from ListaEquipamentosAgrupados, a tap runs EquipamentoClickCommand, and the search
            // text feeds FiltroEquipamento.
            this.CreateBinding(listaEquipamento).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.ListaEquipamentosAgrupados).Apply();
            this.CreateBinding(listaEquipamento).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.EquipamentoClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroEquipamento).Apply();
        }

        /// <summary>
        /// Same pattern as the other simple-list pickers: open the dialog, set its upper-cased
        /// title, then bind list items, item tap and search query to Produtos, ProdutoClickCommand
        /// and FiltroProduto.
        /// </summary>
        private void EditTextProduto_Click(object sender, EventArgs e)
        {

            var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                limpaFiltro: () => { ViewModel.FiltroProduto = string.Empty; }
            );

            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_produto).ToUpper();

            var listaProdutos = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            this.CreateBinding(listaProdutos).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.Produtos).Apply();
            this.CreateBinding(listaProdutos).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.ProdutoClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroProduto).Apply();
        }



        /// <summary>
        /// Picker for ProdutosAnt, with ProdutoAnteriorClickCommand on tap and
        /// FiltroProdutoAnterior as the search filter.
        /// </summary>
        private void EditTextProdutoAnterior_Click(object sender, EventArgs e)
        {
            var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                limpaFiltro: () => { ViewModel.FiltroProdutoAnterior = string.Empty; }
            );

            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_produtoanterior).ToUpper();

            var listaProdutos = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            this.CreateBinding(listaProdutos).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.ProdutosAnt).Apply();
            this.CreateBinding(listaProdutos).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.ProdutoAnteriorClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroProdutoAnterior).Apply();
        }


        /// <summary>
        /// Picker for OperacoesAnt, wired the same way to OperacaoAnteriorClickCommand and
        /// FiltroOperacaoAnterior.
        /// </summary>
        private void EditTextOperacaoAnterior_Click(object sender, EventArgs e)
        {
            var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                limpaFiltro: () => { ViewModel.FiltroOperacaoAnterior = string.Empty; }
            );

            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_operacaoanterior).ToUpper();

            var listaOperacoes = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            this.CreateBinding(listaOperacoes).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.OperacoesAnt).Apply();
            this.CreateBinding(listaOperacoes).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.OperacaoAnteriorClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroOperacaoAnterior).Apply();
        }

        /// <summary>
        /// Picker for FornecedoresAnt, wired to FornecedorAnteriorClickCommand and
        /// FiltroFornecedorAnterior.
        /// </summary>
        private void EditTextFornecedorAnterior_Click(object sender, EventArgs e)
        {

            var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                limpaFiltro: () => { ViewModel.FiltroFornecedorAnterior = string.Empty; }
            );

            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_fornecedoranterior).ToUpper();

            var listaProdutos = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            this.CreateBinding(listaProdutos).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.FornecedoresAnt).Apply();
            this.CreateBinding(listaProdutos).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.FornecedorAnteriorClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroFornecedorAnterior).Apply();
        }

        /// <summary>
        /// Picker for Turnos, wired to TurnoClickCommand and FiltroTurno.
        /// </summary>
        private void EditTextTurno_Click(object sender, EventArgs e)
        {
            var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                limpaFiltro: () => { ViewModel.FiltroTurno = string.Empty; }
            );

            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_turno).ToUpper();

            var lista = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            this.CreateBinding(lista).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.Turnos).Apply();
            this.CreateBinding(lista).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.TurnoClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroTurno).Apply();
        }

        /// <summary>
        /// Picker for FrenteOperacoes, wired to FrenteOperacaoClickCommand and
        /// FiltroFrenteOperacao.
        /// </summary>
        private void EditTextFrenteOperacao_Click(object sender, EventArgs e)
        {
            var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                limpaFiltro: () => { ViewModel.FiltroFrenteOperacao = string.Empty; }
            );

            var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
            labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_frenteop).ToUpper();

            var lista = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
            this.CreateBinding(lista).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.FrenteOperacoes).Apply();
            this.CreateBinding(lista).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.FrenteOperacaoClickCommand).Apply();
            this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroFrenteOperacao).Apply();
        }


        /// <summary>
        /// An operator can be chosen only after an operation date is set; without one, an alert
        /// asks for the date and no selection dialog opens.
        /// </summary>
        private void EditTextOperador_Click(object sender, EventArgs e)
        {

            if (ViewModel.DataOperacao != null)
            {
                var viewTelaSelecao = AbreDialogListaSimplesSelecao(
                    limpaFiltro: () => { ViewModel.FiltroOperador = string.Empty; }
                );

                var labelCabecalho = viewTelaSelecao.FindViewById<TextView>(Resource.Id.texto_titulo_principal);
                labelCabecalho.Text = this.GetText(Resource.String.label_titulo_selecao_operador).ToUpper();

                var lista = viewTelaSelecao.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.list_dialog_selecao);
                var textBusca = viewTelaSelecao.FindViewById<SearchView>(Resource.Id.searchview_dialog_selecao);
                // Same bindings as the other pickers, here to Operadores, OperadorClickCommand and
                // FiltroOperador.
                this.CreateBinding(lista).For(i => i.ItemsSource).To<ApontamentoManualEditViewModel>(vm => vm.Operadores).Apply();
                this.CreateBinding(lista).For(lv => lv.ItemClick).To<ApontamentoManualEditViewModel>(vm => vm.OperadorClickCommand).Apply();
                this.CreateBinding(textBusca).For(tb => tb.Query).To<ApontamentoManualEditViewModel>(vm => vm.FiltroOperador).Apply();
            }
            else
            {
                // The alert shows the dialog_texto_informe_data text and does nothing else here.
                var dialog = new DialogAlertaAndroid();

                dialog.Abre(this.GetText(Resource.String.dialog_texto_informe_data));
            }

        }

        /// <summary>
        /// Adds nothing beyond the base lifecycle call.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
        }
    }
}

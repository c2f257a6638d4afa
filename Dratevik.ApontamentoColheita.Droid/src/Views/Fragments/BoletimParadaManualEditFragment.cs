/*
 * Builds the stop-editing tab inside a ParadaInsumoActivity and links this tab's view model and
 * the activity's view model to each other. It attaches a Mask listener to the hour-meter and fuel
 * numeric fields. It also keeps the activity's add-insumo floating button and insumo handling in
 * step with the selected stop. The view model can re-run that button check through a callback set
 * here, and the page is reloaded on every resume.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Akamud.Numericedittext;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform.Exceptions;
using Android.Views;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [Register("dratevik.apontamentocolheita.droid.views.fragments.BoletimParadaManualEditFragment")]
    public partial class BoletimParadaManualEditFragment : MvxFragment<BoletimParadaManualEditViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.parada_manual_aba, null);

            // The cast requires the host to be a ParadaInsumoActivity; any other host throws
            // InvalidCastException. The two assignments link the models both ways, so the parent
            // can reach this tab and the tab can reach its parent.
            var activity = (ParadaInsumoActivity)Activity;
            ViewModel.ViewModelPai = activity.ViewModel;
            activity.ViewModel.TabParadaViewModel = ViewModel;

            // pesquisa de parada
            var edtParada = view.FindViewById<AppCompatEditText>(Resource.Id.edt_parada_select_pesquisa);
            edtParada.Click += EditTextParada_Click;

            // Hands the view model a callback so it can re-run the button check itself, for
            // example after a different stop is chosen.
            ViewModel.AtualizaBotaoAddInsumo = new Action(AtualizaVisiblidadeBotaoAdicionar);

            // ETIQUETAS PARA CAMPOS DE HORA E NUMERO COM MÁSCARA
            var mEditEditTextHourMeter = view.FindViewById<NumericEditText>(Resource.Id.edt_horimetro);

            // The mask's digit limit is the total of both sides of the decimal point. For example,
            // 5 digits before plus 2 after gives 7.
            int qtdDigitosHor = mEditEditTextHourMeter.MaxDigitsAfterDecimal + mEditEditTextHourMeter.MaxDigitsBeforeDecimal;

            mEditEditTextHourMeter.AddTextChangedListener(new Mask(mEditEditTextHourMeter, "N2", Mask.TipoDados.Double, qtdDigitosHor));


            var mEditEditTextFuel = view.FindViewById<NumericEditText>(Resource.Id.edt_combustivel);

            int qtdDigitosComb = mEditEditTextFuel.MaxDigitsAfterDecimal + mEditEditTextFuel.MaxDigitsBeforeDecimal;

            mEditEditTextFuel.AddTextChangedListener(new Mask(mEditEditTextFuel, "N2", Mask.TipoDados.Double, qtdDigitosComb));

            // Runs once at creation so the button matches whatever stop is already selected.
            AtualizaVisiblidadeBotaoAdicionar();

            return view;
        }

        private void AtualizaVisiblidadeBotaoAdicionar()
        {
            var activity = (ParadaInsumoActivity)Activity;
            var floatActionButton = Activity.FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo);
            // Only a flag exactly equal to "S" enables insumo; a null stop, a null flag or any
            // other value goes to the else branch.
            if (ViewModel.SelectedParada != null && ViewModel.SelectedParada.FlagAdicionarInsumo != null &&
                ViewModel.SelectedParada.FlagAdicionarInsumo.Equals("S"))
            {
                activity.AddInsumo();
                // When the bulletin was already sent, AddInsumo still runs but the button's
                // visibility is left as it was, not set to Gone.
                if (!ApontamentoManualTabViewModel.BoletimApontamento.FoiEnviadoParaOServidor)
                    floatActionButton.Visibility = ViewStates.Visible;
            }
            else
            {
                activity.RemoverInsumo();
                floatActionButton.Visibility = ViewStates.Gone;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Refills the page on every resume, not only on first creation.
            ViewModel.PreencherPagina();
        }
    }
}

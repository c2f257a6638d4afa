/*
 * Builds the stop tab inside a ParadaStartStopTabActivity and links this tab's view model and the
 * activity's view model to each other. It loads the page data during creation. It keeps the
 * activity's insumo handling in step with the selected stop's flag. The add-insumo button's
 * visibility follows the parent's editing flag, and the view model can re-run this check through a
 * callback set here.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Dratevik.ApontamentoColheita.Core.Dao.Entities;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform.Exceptions;
using Android.Views;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    [Register("dratevik.apontamentocolheita.droid.views.fragments.ParadaStartStopEditFragment")]
    public partial class ParadaStartStopEditFragment : MvxFragment<ParadaStartStopEditViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.parada_startstop_aba, null);

            // The cast requires a ParadaStartStopTabActivity host; the two assignments let each
            // view model reach the other.
            var activity = (ParadaStartStopTabActivity)Activity;
            ViewModel.ViewModelPai = activity.ViewModel;
            activity.ViewModel.TabParadaViewModel = ViewModel;

            // pesquisa de parada
            var edtParada = view.FindViewById<AppCompatEditText>(Resource.Id.edt_parada_select_pesquisa);
            edtParada.Click += EditTextParada_Click;

            // Lets the view model re-run the button check when its selection changes.
            ViewModel.AtualizaBotaoAddInsumo = new Action(AtualizaVisiblidadeBotaoAdicionar);

            // The page is filled before the visibility check, so the check reads the state after
            // loading.
            ViewModel.PreenchePagina();
            AtualizaVisiblidadeBotaoAdicionar();

            return view;
        }

        private void AtualizaVisiblidadeBotaoAdicionar()
        {
            var activity = (ParadaStartStopTabActivity)Activity;
            var floatActionButton = Activity.FindViewById<FloatingActionButton>(Resource.Id.fab_addInsumo);
            // Only a flag exactly equal to "S" adds insumo; a null stop, a null flag or any other
            // value removes it.
            if (ViewModel.ParadaSelecionada != null && ViewModel.ParadaSelecionada.FlagAdicionarInsumo != null &&
                ViewModel.ParadaSelecionada.FlagAdicionarInsumo.Equals("S"))
            {
                activity.AddInsumo();
            }
            else
            {
                activity.RemoverInsumo();
            }

            // Visibility depends only on the parent's editing flag, so the button can show even
            // after RemoverInsumo has run.
            if (activity.ViewModel.IsEdicaoHabilitada)
            {
                floatActionButton.Visibility = ViewStates.Visible;
            }
            else
            {
                floatActionButton.Visibility = ViewStates.Gone;
            }
        }
    }
}

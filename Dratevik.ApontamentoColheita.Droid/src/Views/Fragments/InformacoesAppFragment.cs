/*
 * Shows the app information screen, creating its own view model and hooking a menu image that asks
 * a BaseLoginActivity host to change its card. The layout is bound in OnCreateView, and the click
 * handler is added in OnActivityCreated once View is available.
 */
using Android.OS;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using Android.Widget;
using Android.Content;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    public class InformacoesAppFragment : MvxFragment<InformacoesAppViewModel>
    {
        #region [CONSTRUTORES]

        public InformacoesAppFragment()
            : base() {
            this.ViewModel = new InformacoesAppViewModel();
        }

        /// <summary>
        /// Sets an empty Bundle as Arguments, so code that reads Arguments finds a Bundle rather
        /// than null.
        /// </summary>
        public static InformacoesAppFragment NewInstance() {
            return new InformacoesAppFragment() { Arguments = new Bundle() };
        }

        #endregion

        #region [OVERRIDE METODOS]

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
           return this.BindingInflate(Resource.Layout.fragment_informcoes_app, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);
            // Looked up here rather than in OnCreateView because this.View is set only after
            // OnCreateView returns.
            ImageView but_menu = this.View.FindViewById<ImageView>(Resource.Id.imgv_informacoes_app_menu);
            but_menu.Click += (sender, args) =>
            {
                // Under any host that is not a BaseLoginActivity the tap does nothing.
                if(this.Activity is BaseLoginActivity)
                {
                    BaseLoginActivity act = (BaseLoginActivity)this.Activity;
                    act.ModificaCard();
                }
            };
        }

        #endregion
    }
}

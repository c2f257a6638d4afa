/*
 * Shows the login screen with a randomly chosen header image. A menu button asks the host
 * BaseLoginActivity to change its card, and a gear button opens ConfiguracoesActivity. The
 * fragment creates its own LoginViewModel and gives it a loading indicator and an action that
 * finishes the host activity. View lookups happen in OnActivityCreated, after the view exists.
 */
using System;

using Android.OS;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Dratevik.MobileFramework.Droid.Util;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Android.Content;

namespace Dratevik.ApontamentoColheita.Droid.Views.Fragments
{
    public class LoginFragment : MvxFragment<LoginViewModel>
    {
        #region [CONSTRUTORES]

        public LoginFragment()
            : base() {
            // Created in the constructor so the view model exists before OnCreateView hands it
            // Carregamento and FecharPaginaAction.
            this.ViewModel = new LoginViewModel();
        }

        #endregion

        #region [OVERRIDE METODOS]

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.ViewModel.Carregamento = new CarregamentoAndroid(this.Activity);
            // Lets the view model close the whole host activity, not just this fragment.
            this.ViewModel.FecharPaginaAction = () =>
            {
                base.Activity.Finish();
            };
            var view = this.BindingInflate(Resource.Layout.fragment_login, null);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);
            // Called here because it reads this.View, which is null until OnCreateView has
            // returned.
            this.ModificaBackground();
            ImageView but_menu = this.View.FindViewById<ImageView>(Resource.Id.but_login_menu);
            but_menu.Click += (sender, args) =>
            {
                // Unlike InformacoesAppFragment, the cast is unchecked and throws if the host is
                // not a BaseLoginActivity.
                BaseLoginActivity act = (BaseLoginActivity)this.Activity;
                act.ModificaCard();
            };
            ImageView but_cfg = this.View.FindViewById<ImageView>(Resource.Id.but_login_engrenagem);
            but_cfg.Click += (sender, args) =>
            {
                // Starts a separate activity with no intent flags, so the login activity stays
                // beneath it on the back stack.
                Intent intent = new Intent(Activity, typeof(ConfiguracoesActivity));
                this.StartActivity(intent);
            };
        }

        #endregion

        #region [METODOS AUXILARES]

        private void ModificaBackground() {
            var con_top = this.View.FindViewById<RelativeLayout>(Resource.Id.con_top);
            var rand = new Random();
            // The upper bound is exclusive, so pic is 1, 2 or 3, and each value maps to one image
            // with equal chance.
            var pic = rand.Next(1, 4);
            Drawable drawable = null;
            switch (pic) {
                case 1:
                    drawable = ContextCompat.GetDrawable(base.Activity, Resource.Drawable.agriculturas_drone);
                    break;
                case 2:
                    drawable = ContextCompat.GetDrawable(base.Activity, Resource.Drawable.agriculturas_drone_2);
                    break;
                case 3:
                    drawable = ContextCompat.GetDrawable(base.Activity, Resource.Drawable.agricultura);
                    break;
                // Falls back to the first image so that drawable is set for any other value.
                default:
                    drawable = ContextCompat.GetDrawable(base.Activity, Resource.Drawable.agriculturas_drone);
                    break;
            }

            // The Background setter maps to setBackground, which exists from Jelly Bean (API 16);
            // older devices use SetBackgroundDrawable instead.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean) {
                con_top.Background = drawable;
            } else {
                con_top.SetBackgroundDrawable(drawable);
            }
        }

        #endregion
    }
}

using Android.App;
using Android.Content.PM;
using Android.OS;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Views.Fragments;
using MvvmCross.Droid.Views;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Login screen: a card that shows LoginFragment on one side and InformacoesAppFragment on the
    /// other; both are native fragments, so the card lives in FragmentManager.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BaseLoginActivity : MvxActivity<BaseLoginViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_login);

            // A recreated activity gets its fragments back from the saved state.
            if (savedInstanceState == null)
            {
                FragmentManager.BeginTransaction()
                    .Add(Resource.Id.login_frame, new LoginFragment())
                    .Commit();
            }
        }

        /// <summary>
        /// Turns the card: the information side goes on the back stack, so turning it back (or
        /// pressing Back) shows the login again.
        /// </summary>
        public void ModificaCard()
        {
            if (FragmentManager.BackStackEntryCount > 0)
            {
                FragmentManager.PopBackStack();
                return;
            }

            FragmentManager.BeginTransaction()
                .Replace(Resource.Id.login_frame, InformacoesAppFragment.NewInstance())
                .AddToBackStack(null)
                .Commit();
        }
    }
}

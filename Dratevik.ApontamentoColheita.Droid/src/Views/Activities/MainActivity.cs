using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using SearchView = Android.Support.V7.Widget.SearchView;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Host of the signed-in screens: MenuFragment in the drawer (FrameLayout) and the screen
    /// fragments in content_frame. The screen in front sets FragmentAtual in its OnStart, and the
    /// options menu follows it.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : MvxCachingFragmentCompatActivity<MainViewModel>
    {
        public DrawerLayout DrawerLayout;

        public Android.Support.V4.App.Fragment FragmentAtual { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_main);

            DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            // The fragments set SupportActionBar.Title, so the toolbar is the action bar before
            // any of them is shown.
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            ViewModel.Carregamento = new CarregamentoAndroid(this);

            // A recreated activity gets its menu fragment back from the saved state.
            if (bundle == null)
            {
                ViewModel.ShowMenu();
            }
        }

        /// <summary>
        /// Screens whose view model searches (IViewModelPesquisa) get the search box; the service
        /// order selection also gets the download button.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var viewModelPesquisa = (FragmentAtual as MvxFragment)?.ViewModel as IViewModelPesquisa;
            if (viewModelPesquisa != null)
            {
                MenuInflater.Inflate(Resource.Menu.main_menu, menu);

                var searchView = (SearchView)menu.FindItem(Resource.Id.menu_pesquisa).ActionView;
                searchView.QueryTextChange += (sender, args) =>
                {
                    viewModelPesquisa.FiltroPesquisa = args.NewText;
                };

                menu.FindItem(Resource.Id.menu_download).SetVisible(viewModelPesquisa is SelecaoOSViewModel);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    DrawerLayout.OpenDrawer(GravityCompat.Start);
                    return true;
                case Resource.Id.menu_download:
                    ((SelecaoOSViewModel)((MvxFragment)FragmentAtual).ViewModel).DownloadClickCommand.Execute();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}

using System;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Dratevik.ApontamentoColheita.Droid.Util;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// Base of the supply edit screens: the material, chosen in a dialog from the stop's materials,
    /// and the quantity; the menu saves, and deletes where the screen allows it.
    /// </summary>
    public abstract class BaseInsumoEditActivity<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Name of the view model's material search text, bound to the dialog's search box.
        /// </summary>
        protected abstract string FiltroPesquisaMateriais { get; }

        protected abstract IMvxCommand SalvarCommand { get; }

        protected virtual IMvxCommand ExcluirCommand => null;

        /// <summary>
        /// Gives the view model the action that closes the material dialog once one is chosen.
        /// </summary>
        protected abstract void DefineFechamentoDialogMateriais(Action fecha);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_insumo_edit);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            FindViewById<AppCompatEditText>(Resource.Id.edt_material).Click += (sender, args) =>
            {
                var dialog = DialogSelecaoBuild.AbreDialogListaMateriais(this, FiltroPesquisaMateriais);
                DefineFechamentoDialogMateriais(dialog.Dismiss);
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.edicao_menu, menu);
            menu.FindItem(Resource.Id.menu_excluir).SetVisible(ExcluirCommand != null);
            menu.FindItem(Resource.Id.menu_reenviar).SetVisible(false);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_salvar)
            {
                SalvarCommand.Execute(null);
                return true;
            }

            if (item.ItemId == Resource.Id.menu_excluir)
            {
                ExcluirCommand.Execute(null);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}

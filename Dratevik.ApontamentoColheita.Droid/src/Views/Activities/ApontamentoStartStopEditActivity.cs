/*
 * Sets up the toolbar, gives the view model its loading indicator and success toast, and wires
 * four text fields. Each field opens the shared pick-list dialog, bound by name to one list and
 * one click command of the view model. The Dismiss of the most recently opened dialog is stored in
 * FechaDialogSelecaoAction, which the view model calls after a pick. The menu offers only save,
 * and only while IsEdicaoHabilidata holds.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.ApontamentoColheita.Core.ViewModels;
using Dratevik.ApontamentoColheita.Droid.Util;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Dratevik.ApontamentoColheita.Droid.Views.Activities
{
    /// <summary>
    /// A closed start/stop production opened from the look-up: its product, previous product,
    /// previous supplier and previous operation, each picked from a list. The menu saves it; a
    /// record already sent is only looked at.
    /// </summary>
    [Activity(Label = "@string/tituloApontamentoEquipamento", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ApontamentoStartStopEditActivity : MvxAppCompatActivity<ApontamentoStartStopEditViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be in place before the toolbar and fields are looked up.
            SetContentView(Resource.Layout.activity_apontamento_start_stop_edit);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationClick += delegate { OnBackPressed(); };

            ViewModel.Carregamento = new CarregamentoAndroid(this);
            // This is called by the view model after a successful operation.
            ViewModel.ExibeToastSucesso = () =>
            {
                Toast.MakeText(this, AppResource.mensagemOperacaoConcluida, ToastLength.Short).Show();
            };

            // For example, clicking autoProduto opens a dialog titled with
            // selecaoTipoApontamentoProdutoTitle in upper case, listing ListaProdutos, and a pick
            // runs ProdutoClickCommand.
            ConfiguraSelecao(Resource.Id.autoProduto, Resource.String.selecaoTipoApontamentoProdutoTitle, "ListaProdutos", "ProdutoClickCommand");
            ConfiguraSelecao(Resource.Id.autoProdutoAnterior, Resource.String.selecaoTipoApontamentoProdutoAnteriorTitle, "ListaProdutoAnterior", "ProdutoAnteriorClickCommand");
            ConfiguraSelecao(Resource.Id.autoFornecedorAnterior, Resource.String.selecaoTipoApontamentoFornecedorAnteriorTitle, "ListaFornecedorAnterior", "FornecedorAnteriorClickCommand");
            ConfiguraSelecao(Resource.Id.autoOperacaoAnterior, Resource.String.selecaoTipoApontamentoOperacaoAnteriorTitle, "ListaOperacoesAnteriores", "OperacaoAnteriorClickCommand");
        }

        /// <summary>
        /// A click on the field opens its list; the view model closes it once an item is chosen.
        /// </summary>
        private void ConfiguraSelecao(int campo, int titulo, string lista, string clickCommand)
        {
            // The handler is attached once per field, in OnCreate, and every click builds a new
            // dialog.
            FindViewById<AppCompatEditText>(campo).Click += delegate
            {
                var dialog = DialogSelecaoBuild.AbreDialogListaSelecao(this);
                // The title is looked up on the dialog itself because AbreDialogListaSelecao has
                // already shown it, and it is set after that.
                dialog.FindViewById<TextView>(Resource.Id.textListaTitulo).Text = GetText(titulo).ToUpper();

                var recyclerView = dialog.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
                // The strings are names of view model properties resolved when the binding is
                // applied, so they must match those properties exactly.
                this.CreateBinding(recyclerView).For("ItemsSource").To(lista).Apply();
                this.CreateBinding(recyclerView).For("ItemClick").To(clickCommand).Apply();

                // Only one close action is held at a time. Each newly opened dialog replaces the
                // previous one's.
                ViewModel.FechaDialogSelecaoAction = () =>
                {
                    dialog.Dismiss();
                };
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // When editing is not enabled no menu is inflated at all, so there is no save item and
            // the record is view only.
            if (ViewModel.IsEdicaoHabilidata)
            {
                MenuInflater.Inflate(Resource.Menu.edicao_menu, menu);
                // The shared edit menu also carries delete and resend, and both are hidden here so
                // save is the only item.
                menu.FindItem(Resource.Id.menu_excluir).SetVisible(false);
                menu.FindItem(Resource.Id.menu_reenviar).SetVisible(false);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_salvar)
            {
                // Saving first checks the choices and shows what is missing.
                ViewModel.SalvarCommand.Execute(null);
                return true;
            }

            // Any other item, such as home, is left to the base class.
            return base.OnOptionsItemSelected(item);
        }
    }
}

namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using System;
    using Android.App;
    using Android.Widget;
    using Dratevik.ApontamentoColheita.Droid.Views.Adapters;
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Binding.Droid.BindingContext;
    using MvvmCross.Binding.Droid.Views;
    using MvvmCross.Droid.Support.V4;
    using MvvmCross.Droid.Support.V7.AppCompat;
    using MvvmCross.Droid.Support.V7.RecyclerView;

    public class DialogSelecaoBuild
    {
        /// <summary>
        /// Grouping dialog of the filter screens, bound to the view model's list and click command by
        /// name; Cancel closes it.
        /// </summary>
        public static AlertDialog AbreDialogFiltroAgrupamento(MvxAppCompatActivity activity, int layout, int titulo, string filtros, string filtroClickCommand)
        {
            var dialogView = activity.LayoutInflater.Inflate(layout, null);
            var btnCancelar = dialogView.FindViewById<Button>(Resource.Id.dialog_filtro_agrup_button_cancelar);
            var recyclerView = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.dialog_filtro_agrup_recycler);
            recyclerView.Adapter = new ListaSimplesSelecaoAdapter(activity.BindingContext as IMvxAndroidBindingContext);

            var dialog = new AlertDialog.Builder(activity).SetView(dialogView).Show();
            dialog.FindViewById<TextView>(Resource.Id.dialogTitleFiltroAgrup).Text = activity.GetText(titulo).ToUpper();

            activity.CreateBinding(recyclerView).For("ItemsSource").To(filtros).Apply();
            activity.CreateBinding(recyclerView).For("ItemClick").To(filtroClickCommand).Apply();

            btnCancelar.Click += (sender, args) =>
            {
                dialog.Dismiss();
            };
            return dialog;
        }

        /// <summary>
        /// Simple pick list of the start/stop screens; the caller sets its title, binds the list and
        /// hands the view model the way to close it.
        /// </summary>
        public static AlertDialog AbreDialogListaSelecao(MvxAppCompatActivity activity)
        {
            var dialogView = activity.LayoutInflater.Inflate(Resource.Layout.dialog_lista_selecao, null);

            var recyclerView = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
            recyclerView.Adapter = new ListaSimplesSelecaoAdapter(activity.BindingContext as IMvxAndroidBindingContext);

            return new AlertDialog.Builder(activity).SetView(dialogView).Show();
        }

        /// <summary>
        /// Grouped stoppage list of the stop tabs with its search box; limpaFiltro runs however it closes.
        /// </summary>
        public static AlertDialog AbreDialogListaParadas(MvxFragment fragment, Action limpaFiltro)
        {
            var dialogView = fragment.Activity.LayoutInflater.Inflate(Resource.Layout.dialog_selecao_agrupada, null);

            var lista = dialogView.FindViewById<MvxExpandableListView>(Resource.Id.list_dialog_selecao_agrupada);
            lista.SetAdapter(new ListaParadaAdapter(fragment.Activity, fragment.BindingContext as IMvxAndroidBindingContext));
            var textBusca = dialogView.FindViewById<Android.Support.V7.Widget.SearchView>(Resource.Id.searchview_dialog_selecao);

            var dialog = new AlertDialog.Builder(fragment.Activity).SetView(dialogView).Show();
            dialog.DismissEvent += (s, args) =>
            {
                limpaFiltro();
            };

            fragment.CreateBinding(lista).For("ItemsSource").To("ListaParadasAgrupadas").Apply();
            fragment.CreateBinding(lista).For("ItemClick").To("ParadaClickCommand").Apply();
            fragment.CreateBinding(textBusca).For("Query").To("FiltroPesquisa").Apply();
            return dialog;
        }

        /// <summary>
        /// Material list of the supply screens with its search box (the view model's property of that
        /// name), bound to Materiais and MaterialClickCommand; the search is cleared however it closes.
        /// </summary>
        public static AlertDialog AbreDialogListaMateriais(MvxAppCompatActivity activity, string filtroPesquisa)
        {
            var dialogView = activity.LayoutInflater.Inflate(Resource.Layout.dialog_selecao, null);
            dialogView.FindViewById<TextView>(Resource.Id.texto_titulo_principal).Text = activity.GetText(Resource.String.titulo_lista_material).ToUpper();

            var lista = dialogView.FindViewById<MvxRecyclerView>(Resource.Id.list_dialog_selecao);
            lista.Adapter = new ListaSimplesSelecaoAdapter(activity.BindingContext as IMvxAndroidBindingContext);
            var textBusca = dialogView.FindViewById<Android.Support.V7.Widget.SearchView>(Resource.Id.searchview_dialog_selecao);

            var dialog = new AlertDialog.Builder(activity).SetView(dialogView).Show();
            dialog.DismissEvent += (s, args) =>
            {
                textBusca.SetQuery(string.Empty, false);
            };

            activity.CreateBinding(lista).For("ItemsSource").To("Materiais").Apply();
            activity.CreateBinding(lista).For("ItemClick").To("MaterialClickCommand").Apply();
            activity.CreateBinding(textBusca).For("Query").To(filtroPesquisa).Apply();
            return dialog;
        }
    }
}

/*
 * Two helpers that build Android dialogs from layout resources. One fills a title and a text view
 * in a custom layout and hands back the builder. The other shows a dialog holding a MvvmCross
 * recycler list bound to the given binding context.
 */
namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using Android.App;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using Dratevik.ApontamentoColheita.Droid;

    public class DialogBuild
    {
        /// <summary>
        /// title and text are string resource ids. context must be an Activity, because its
        /// LayoutInflater is reached through a cast. The builder is returned without being shown,
        /// so the caller still adds buttons and calls Show or Create.
        /// </summary>
        public static AlertDialog.Builder ShowDialog(Context context, int title, int text)
        {
            var builder = new AlertDialog.Builder(context);

            LayoutInflater inflater = ((Activity)context).LayoutInflater;
            View customView = inflater.Inflate(Resource.Layout.Dialogs, null);
            builder.SetView(customView);

            TextView tituloView = (TextView)customView.FindViewById(Resource.Id.tituloDialog);
            tituloView.SetText(title);

            TextView textView = (TextView)customView.FindViewById(Resource.Id.textoDialog);
            textView.SetText(text);

            return builder;
        }
    }

    public class DialogListaSelecaoBuild
    {
        public static AlertDialog AbreDialogListaSimples(Activity activity, MvvmCross.Binding.BindingContext.IMvxBindingContext bindingContext)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            View view = activity.LayoutInflater.Inflate(Resource.Layout.dialog_lista_simples_selecao_selecao, null);

            MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView lista = view.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.ListaCulturas);
            // Because of the as cast, the adapter gets a null binding context when the given one
            // is not an Android binding context.
            var listaAdapter = new Dratevik.ApontamentoColheita.Droid.Views.Adapters.ListaSimplesSelecaoAdapter(bindingContext as MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext);
            lista.Adapter = listaAdapter;
            builder.SetView(view);
            // Show both creates and displays the dialog, and the returned dialog lets the caller
            // close it.
            AlertDialog dialog = builder.Show();
            return dialog;
        }
    }
}

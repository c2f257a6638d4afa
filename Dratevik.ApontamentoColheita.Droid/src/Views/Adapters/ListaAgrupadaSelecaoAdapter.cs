/*
 * Expandable list adapter that pairs the shared group_item group layout with
 * lista_simples_selecao_item children; the base class does the rest.
 */
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using Plugin.CurrentActivity;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class ListaAgrupadaSelecaoAdapter : BaseExpandableListAdapter
    {
        public ListaAgrupadaSelecaoAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            GroupTemplateId = Resource.Layout.group_item;
            ItemTemplateId = Resource.Layout.lista_simples_selecao_item;
        }

        /// <summary>
        /// Returns the cl_lista_simples layout inside each child view for the base class to use.
        /// </summary>
        protected override LinearLayout GetLayoutChildView(View childView)
        {
            return childView.FindViewById<LinearLayout>(Resource.Id.cl_lista_simples);
        }
    }
}

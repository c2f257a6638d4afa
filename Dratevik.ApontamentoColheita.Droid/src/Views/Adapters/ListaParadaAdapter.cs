/*
 * Expandable list adapter that pairs group_item groups with lista_parada_child_item children and
 * leaves all row handling to the base class.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class ListaParadaAdapter : BaseExpandableListAdapter
    {
        public ListaParadaAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            GroupTemplateId = Resource.Layout.group_item;
            ItemTemplateId = Resource.Layout.lista_parada_child_item;
        }

        /// <summary>
        /// The base class receives the cl_lista_parada layout inside each child view.
        /// </summary>
        protected override LinearLayout GetLayoutChildView(View childView)
        {
            return childView.FindViewById<LinearLayout>(Resource.Id.cl_lista_parada);
        }
    }
}

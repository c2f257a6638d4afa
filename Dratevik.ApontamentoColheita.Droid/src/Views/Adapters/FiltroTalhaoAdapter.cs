/*
 * Expandable list adapter with its own group and child layouts, filtro_talhao_group_item and
 * filtro_talhao_child_item; all row handling comes from the shared base class.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.MobileFramework.Droid.Util;
using MvvmCross.Binding.Droid.BindingContext;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class FiltroTalhaoAdapter : BaseExpandableListAdapter
    {
        public FiltroTalhaoAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            GroupTemplateId = Resource.Layout.filtro_talhao_group_item;
            ItemTemplateId = Resource.Layout.filtro_talhao_child_item;
        }

        /// <summary>
        /// Gives the base class the cl_filtro_talhao layout inside each child view; FindViewById
        /// yields null if the child layout lacks it.
        /// </summary>
        protected override LinearLayout GetLayoutChildView(View childView)
        {
            return childView.FindViewById<LinearLayout>(Resource.Id.cl_filtro_talhao);
        }
    }
}

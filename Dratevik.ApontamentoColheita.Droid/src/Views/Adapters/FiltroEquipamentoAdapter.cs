/*
 * Expandable list adapter whose groups use group_item and whose children use
 * filtro_equipamento_child_item; everything else comes from the shared base class.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using MvvmCross.Binding.Droid.BindingContext;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class FiltroEquipamentoAdapter : BaseExpandableListAdapter
    {
        public FiltroEquipamentoAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            GroupTemplateId = Resource.Layout.group_item;
            ItemTemplateId = Resource.Layout.filtro_equipamento_child_item;
        }

        /// <summary>
        /// Hands the base class the cl_filtro_equipamento layout found inside each child view.
        /// </summary>
        protected override LinearLayout GetLayoutChildView(View childView)
        {
            return childView.FindViewById<LinearLayout>(Resource.Id.cl_filtro_equipamento);
        }
    }
}

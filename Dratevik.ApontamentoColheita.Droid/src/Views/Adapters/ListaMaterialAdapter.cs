/*
 * List adapter that only tells the shared BaseListViewAdapter which layout in each row to use: the
 * one with id cl_lookup.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class ListaMaterialAdapter : BaseListViewAdapter
    {
        public ListaMaterialAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override LinearLayout GetLayout(View view)
        {
            return view.FindViewById<LinearLayout>(Resource.Id.cl_lookup);
        }
    }
}

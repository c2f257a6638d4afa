/*
 * Uses BaseListViewAdapter's bound list behavior, supplying only the llColaborador LinearLayout
 * found in each row view.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class FiltroTurnoAdapter : BaseListViewAdapter
    {
        public FiltroTurnoAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override LinearLayout GetLayout(View view)
        {
            return view.FindViewById<LinearLayout>(Resource.Id.llColaborador);
        }
    }
}

/*
 * Recycler adapter that inherits BaseRecylerAdapter's even/odd striping and points it at the
 * cl_lista_simples layout of each row, so rows alternate between linha_par and linha_impar.
 */
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using Plugin.CurrentActivity;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class ListaSimplesSelecaoAdapter : BaseRecylerAdapter
    {
        public ListaSimplesSelecaoAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override LinearLayout GetLayout(View view)
        {
            return view.FindViewById<LinearLayout>(Resource.Id.cl_lista_simples);
        }
    }
}

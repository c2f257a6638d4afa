/*
 * Recycler adapter that lets MvvmCross bind each row, then stripes its cl_linha_boletim_insumo
 * layout with one fixed hex color on even positions and another on odd ones.
 */
using Android.Support.V7.Widget;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class BoletimInsumoAdapter : MvxRecyclerAdapter
    {
        public BoletimInsumoAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            LinearLayout clLinha = holder.ItemView.FindViewById<LinearLayout>(Resource.Id.cl_linha_boletim_insumo);

            // Positions start at 0, so the first row takes #E2EFDA, the second #EEEEEE, and so on
            // alternately.
            if (position % 2 == 0)
            {
                clLinha.SetBackgroundColor(Android.Graphics.Color.ParseColor("#E2EFDA"));
            }
            else { clLinha.SetBackgroundColor(Android.Graphics.Color.ParseColor("#EEEEEE")); }
        }
    }
}

/*
 * Recycler adapter that lets MvvmCross bind each row, then stripes its cl_linha CardView: #E2EFDA
 * on even positions, starting at 0, and #EEEEEE on odd ones.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Plugin.CurrentActivity;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class SelecaoOSAdapter : MvxRecyclerAdapter
    {
        private Context _context;

        public SelecaoOSAdapter(IMvxAndroidBindingContext bindingContext, Context context) : base(bindingContext)
        {
            _context = context;
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // The cast needs cl_linha to be a CardView; another view type throws
            // InvalidCastException, and a missing one makes the call below throw.
            CardView clLinha = (CardView)holder.ItemView.FindViewById(Resource.Id.cl_linha);

            if (position % 2 == 0)
            {
                clLinha.SetCardBackgroundColor((int)Color.ParseColor("#E2EFDA"));
            }
            else { clLinha.SetCardBackgroundColor((int)Color.ParseColor("#EEEEEE")); }
        }
    }
}

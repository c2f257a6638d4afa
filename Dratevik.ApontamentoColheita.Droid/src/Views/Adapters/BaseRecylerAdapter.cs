/*
 * Recycler adapter base that lets MvvmCross bind each row first and then stripes it: the
 * LinearLayout a subclass returns from GetLayout gets the linha_par color on even positions and
 * linha_impar on odd ones. Both colors are resolved against the current activity, so one must
 * exist whenever a row binds.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Plugin.CurrentActivity;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public abstract class BaseRecylerAdapter : MvxRecyclerAdapter
    {
        public BaseRecylerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            LinearLayout linearLayout = GetLayout(holder.ItemView);
              
            if (position % 2 == 0)
            {
                linearLayout.SetBackgroundColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(CrossCurrentActivity.Current.Activity, Resource.Color.linha_par)));
            }
            else { linearLayout.SetBackgroundColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(CrossCurrentActivity.Current.Activity, Resource.Color.linha_impar))); }
        }

        /// <summary>
        /// Must return the row layout to paint; a null result makes the SetBackgroundColor call in
        /// OnBindViewHolder throw.
        /// </summary>
        public abstract LinearLayout GetLayout(View view);
    }
}

/*
 * Gives the rows of an MvvmCross-bound list alternating background colors. The base adapter
 * creates and binds each row, the subclass returns the LinearLayout to tint, and GetView colors it
 * by whether the row index is even or odd.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using Android.Support.V4.Content;
using Dratevik.ApontamentoColheita.Core;
using Android.Widget;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public abstract class BaseListViewAdapter : MvxAdapter
    {
        public BaseListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        /// <summary>
        /// Must return the layout inside the bound row view that should carry the stripe color; a
        /// null result cannot be colored.
        /// </summary>
        public abstract LinearLayout GetLayout(View view);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = base.GetView(position, convertView, parent);

            LinearLayout layout = GetLayout(view);

            // The color is set on every call, not only when a view is first made, so a row view
            // always matches its current position. For example, position 4 gets
            // colorBackgroundLista2 and position 5 gets colorBackgroundLista1.
            if (position % 2 == 0)
            {
                layout.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.colorBackgroundLista2)));
            }
            else
            {
                layout.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.colorBackgroundLista1)));
            }

            return view;
        }
    }
}

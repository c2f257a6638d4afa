/*
 * Paints alternating background colors on the child rows of an MvvmCross-bound expandable list.
 * The base adapter builds and binds each row, a subclass names the LinearLayout to tint, and
 * GetChildView colors it by the row's position in its group.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Dratevik.ApontamentoColheita.Core;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public abstract class BaseExpandableListAdapter : MvxExpandableListAdapter
    {
        public BaseExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        /// <summary>
        /// Must return a non-null layout found inside the bound child view, because its background
        /// is set directly on the result.
        /// </summary>
        protected abstract LinearLayout GetLayoutChildView(View childView);

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = base.GetChildView(groupPosition, childPosition, isLastChild, convertView, parent);

            LinearLayout layout = GetLayoutChildView(view);

            // Parity restarts in every group because childPosition counts from zero per group.
            // Child 0 gets colorBackgroundLista2, child 1 colorBackgroundLista1, and child 2
            // colorBackgroundLista2 again.
            int corFundo = (childPosition % 2 == 0) ? Resource.Color.colorBackgroundLista2 : Resource.Color.colorBackgroundLista1;
            layout.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, corFundo)));

            return view;
        }
    }
}

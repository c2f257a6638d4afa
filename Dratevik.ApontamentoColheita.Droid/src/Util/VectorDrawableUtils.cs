using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;

namespace Dratevik.ApontamentoColheita.Droid.Util
{
    public static class VectorDrawableUtils
    {
        /// <summary>
        /// Gives its own copy of the drawable, tinted with the colour resource.
        /// </summary>
        public static Drawable GetDrawable(Context context, int drawableResId, int colorResId)
        {
            var drawable = ContextCompat.GetDrawable(context, drawableResId).Mutate();
            drawable.SetColorFilter(new Color(ContextCompat.GetColor(context, colorResId)), PorterDuff.Mode.SrcIn);
            return drawable;
        }
    }
}

/*
 * Edit text that reports taps on its compound drawables through the DrawableClick event, naming
 * the side that was hit. The drawables are cached when set through
 * SetCompoundDrawablesWithIntrinsicBounds. On each touch-down, OnTouchEvent maps the touch into
 * each drawable's own bounds and tests bottom, top, left, then right. Left and right use a
 * tolerance, so touches just outside the icon still count.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Android.Support.V7.Widget;

namespace Dratevik.MobileFramework.Droid.Views.Componentes
{
    public enum DrawablePositionType
    {
        Top,
        Bottom,
        Left,
        Right        
    }

    public class CustomNumberPicker : AppCompatEditText
    {
        public event DrawableClickEventHandler DrawableClick;
        public delegate void DrawableClickEventHandler(DrawablePositionType position);

        public CustomNumberPicker(Context context, IAttributeSet atributos) : base(context, atributos)
        {
        }

        public CustomNumberPicker(Context context, IAttributeSet atributos, int defStyle) : base(context, atributos, defStyle)
        {
        }

        public CustomNumberPicker(Context context) : base(context)
        {
        }

        public CustomNumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Only drawables passed through this overload are cached; drawables set any other way are
        /// not seen by OnTouchEvent.
        /// </summary>
        public override void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            _drawableLeft = left;
            _drawableRight = right; 
            _drawableTop = top;
            _drawableBottom = bottom;
            base.SetCompoundDrawablesWithIntrinsicBounds(left, top, right, bottom);
        }
        
        private Drawable _drawableRight;
        private Drawable _drawableLeft;
        private Drawable _drawableTop;
        private Drawable _drawableBottom;

        private int _actionX;
        private int _actionY;

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            if (motionEvent.Action == MotionEventActions.Down)
            {
                _actionX = (int)motionEvent.GetX();
                _actionY = (int)motionEvent.GetY();

                // Bounds start at 0, 0: the touch is moved to where the top and bottom drawables are drawn,
                // centred between the compound paddings, under the top padding and over the bottom padding.
                int centroX = CompoundPaddingLeft + (Width - CompoundPaddingLeft - CompoundPaddingRight) / 2;

                // Example: with Width 200 and compound paddings of 20 on each side, centroX is
                // 100. A 40-pixel-wide drawable then maps a touch at x 100 to 20, its middle. Top
                // and bottom hits still let the base class handle the touch.
                if (_drawableBottom != null && _drawableBottom.Bounds.Contains(_actionX - centroX + _drawableBottom.Bounds.Width() / 2, _actionY - (Height - PaddingBottom - _drawableBottom.Bounds.Height())))
                {
                    DrawableClick?.Invoke(DrawablePositionType.Bottom);
                    return base.OnTouchEvent(motionEvent);
                }

                if (_drawableTop != null && _drawableTop.Bounds.Contains(_actionX - centroX + _drawableTop.Bounds.Width() / 2, _actionY - PaddingTop))
                {
                    DrawableClick?.Invoke(DrawablePositionType.Top);
                    return base.OnTouchEvent(motionEvent);
                }
                
                if (_drawableLeft != null)
                {
                    var bounds = _drawableLeft.Bounds;
                    int x;
                    int y;
                    // This is 13 dp in pixels, rounded: at density 2 it is 26. A touch outside the
                    // bounds is moved up and left by that amount, and each axis keeps its original
                    // value if the shifted one would be zero or below. Finally y is lowered to x
                    // when x is smaller.
                    int fuzz = (int)(13f * Resources.DisplayMetrics.Density + 0.5);
                    x = _actionX;
                    y = _actionY;
                    if (!bounds.Contains(_actionX, _actionY))
                    {
                        x = _actionX - fuzz;
                        y = _actionY - fuzz;
                        if (x <= 0) x = _actionX;
                        if (y <= 0) y = _actionY;
                        if (x < y) y = x;
                    }
                    if (bounds.Contains(x, y) && DrawableClick != null)
                    {
                        DrawableClick(DrawablePositionType.Left);
                        // A left hit becomes a cancel and returns false, so the text field does
                        // not react to this touch.
                        motionEvent.Action = MotionEventActions.Cancel;
                        return false;
                    }
                }
                if (_drawableRight != null)
                {
                    var bounds = _drawableRight.Bounds;
                    int x;
                    int y;
                    // Here the tolerance is 13 raw pixels, not scaled by density.
                    const int fuzz = 13;

                    x = _actionX + fuzz;
                    y = _actionY - fuzz;

                    // x becomes the distance from the right edge minus the tolerance. With Width
                    // 300, a touch at 290 gives 300 - 303 = -3, which is at most 0 and so moves to
                    // 10.
                    x = Width - x;

                    if (x <= 0)
                        x += fuzz;
                    if (y <= 0) y = _actionY;
                    if (bounds.Contains(x, y) && DrawableClick != null)
                    {
                        DrawableClick(DrawablePositionType.Right);
                        // Unlike the left side, the touch still goes to the base class, as a
                        // cancel when the right drawable was hit.
                        motionEvent.Action = MotionEventActions.Cancel;
                    }
                    return base.OnTouchEvent(motionEvent);
                }
            }
            return base.OnTouchEvent(motionEvent);
        }

        protected override void JavaFinalize()
        {
            _drawableBottom = null;
            _drawableLeft = null;
            _drawableRight = null;
            _drawableTop = null;
            base.JavaFinalize();
        }
    }
}

/*
 * An ItemTouchHelper callback for a RecyclerView that allows leftward swipes and paints a red
 * background with a delete icon under the swiped row. It asks for confirmation before removing the
 * row's item from the shared list. After a confirmed removal it notifies the adapter and, when
 * built with an ApontamentoManualTabActivity, asks the first tab's edit fragment to recompute
 * worked hours. Subclasses may replace OnSwiped and keep the drawing and movement flags.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Dratevik.ApontamentoColheita.Droid.Views.Activities;
using Java.Security;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using System.Collections.Generic;

namespace Dratevik.ApontamentoColheita.Droid.Util
{
    public class SimpleItemTouchHelperCallback<T> : ItemTouchHelper.Callback
    {
        private readonly Android.Support.V7.Widget.RecyclerView.Adapter _adapter;
        /// <summary>
        /// Protected list shared with the adapter; each removal here must be followed by adapter
        /// notifications to keep the RecyclerView in step.
        /// </summary>
        protected IList<T> _lista;
        /// <summary>
        /// Null unless the three-argument constructor was used, in which case a confirmed removal
        /// also refreshes worked hours.
        /// </summary>
        ApontamentoManualTabActivity _act;

        public SimpleItemTouchHelperCallback(Android.Support.V7.Widget.RecyclerView.Adapter adapter, IList<T> lista, ApontamentoManualTabActivity act)
        {
           
            _adapter = adapter;
            _lista = lista;
            _act = act;

        }


        public SimpleItemTouchHelperCallback(Android.Support.V7.Widget.RecyclerView.Adapter adapter, IList<T> lista)
        {           
            _adapter = adapter;
            _lista = lista;        
            
        }

        /// <summary>
        /// Drag is allowed up and down and swipe only to the left, but OnMove returns false, so
        /// drags never reorder items.
        /// </summary>
        public override int GetMovementFlags(Android.Support.V7.Widget.RecyclerView p0, Android.Support.V7.Widget.RecyclerView.ViewHolder p1)
        {
            int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
            int swipeFlags = ItemTouchHelper.Left;
            return MakeMovementFlags(dragFlags, swipeFlags);
        }

        public override void OnChildDraw(Android.Graphics.Canvas c, Android.Support.V7.Widget.RecyclerView recyclerView, Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // Only the swipe state is drawn here, and the base drawing that moves the row also
            // runs only for that state.
            if (actionState == ItemTouchHelper.ActionStateSwipe)
            {
                Android.Views.View itemView = viewHolder.ItemView;
                float height = (float)itemView.Bottom - (float)itemView.Top;
                // The icon square's side is a third of the row height: a 150-pixel row gives 50.
                float width = height / 3;

                Android.Graphics.Paint p = new Android.Graphics.Paint();

                if (dX < 0)
                {

                    Android.Graphics.Color color = new Android.Graphics.Color(255, 0, 0);
                    p.Color = color;
                    c.DrawRect((float)itemView.Left, (float)itemView.Top, dX, 
                        (float)itemView.Bottom, p);



                    // The rectangle from Right + dX to Right is the strip the row has uncovered;
                    // dX is negative while swiping left.
                    Android.Graphics.RectF background = new Android.Graphics.RectF(
                        (float)itemView.Right + dX, (float)itemView.Top,
                        (float)itemView.Right, (float)itemView.Bottom);

                    c.DrawRect(background, p);

                    Android.Graphics.Drawables.Drawable drawable =
                        Android.Support.V4.Content.ContextCompat.GetDrawable(Android.App.Application.Context,
                            Dratevik.ApontamentoColheita.Droid.Resource.Mipmap.ic_delete_white_36dp);

                    // The drawable is rendered into a 24 by 24 bitmap, which is then scaled into
                    // the destination square.
                    Android.Graphics.Bitmap bitmap = Android.Graphics.Bitmap.CreateBitmap(24, 24,
                    Android.Graphics.Bitmap.Config.Argb8888);
                    Android.Graphics.Canvas canvas = new Android.Graphics.Canvas(bitmap);
                    drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
                    drawable.Draw(canvas);

                    // With width 50, the icon spans Right - 100 to Right - 50 horizontally and Top
                    // + 50 to Bottom - 50 vertically, a 50 by 50 square one icon-width from the
                    // right edge.
                    Android.Graphics.RectF destination =
                        new Android.Graphics.RectF((float)itemView.Right - 2 * width,
                            (float)itemView.Top + width, (float)itemView.Right - width,
                            (float)itemView.Bottom - width);
                    c.DrawBitmap(bitmap, null, destination, p);
                }

                base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            }
        }

        public override bool OnMove(Android.Support.V7.Widget.RecyclerView p0, Android.Support.V7.Widget.RecyclerView.ViewHolder p1, Android.Support.V7.Widget.RecyclerView.ViewHolder p2)
        {
            return false;
        }

        public override void OnSwiped(Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder, int pos)
        {
            // The dialog is attached to whichever activity is on top, since the callback holds no
            // context of its own.
            var ultimaActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            Android.App.AlertDialog.Builder dialogBuilder = DialogBuild.ShowDialog(ultimaActivity.Activity, Resource.String.titulo_dialog_aviso, Resource.String.removerApontamentoConfirmacao);
            Android.Views.LayoutInflater inflater = ultimaActivity.Activity.LayoutInflater;
            Android.Views.View view = inflater.Inflate(Resource.Layout.Dialogs, null);
            dialogBuilder.SetView(view);

            Android.Widget.TextView tituloView = (Android.Widget.TextView)view.FindViewById(Resource.Id.tituloDialog);
            tituloView.SetText(Resource.String.titulo_dialog_aviso);

            Android.Widget.TextView textView = (Android.Widget.TextView)view.FindViewById(Resource.Id.textoDialog);
            textView.SetText(Resource.String.removerApontamentoConfirmacao);

            // The dialog is not cancelable, so the user must pick a button, and the row is either
            // removed or redrawn.
            dialogBuilder.SetCancelable(false);

            dialogBuilder.SetPositiveButton(Resource.String.botaoConfirmarRecuperacao, delegate (object senderAlert, DialogClickEventArgs args)
            {
                _lista.RemoveAt(viewHolder.AdapterPosition);
                _adapter.NotifyItemRemoved(viewHolder.AdapterPosition);
                _adapter.NotifyDataSetChanged();

                if (_act != null)
                {
                    // Assumes the pager's first item is an ApontamentoManualEditFragment;
                    // otherwise the cast fails.
                    MvvmCross.Droid.Support.V4.MvxFragmentPagerAdapter adapter = (MvvmCross.Droid.Support.V4.MvxFragmentPagerAdapter)_act._viewPager.Adapter;
                    Dratevik.ApontamentoColheita.Droid.Views.Fragments.ApontamentoManualEditFragment fragment = (Dratevik.ApontamentoColheita.Droid.Views.Fragments.ApontamentoManualEditFragment)adapter.GetItem(0);
                    fragment.ViewModel.SetHorasTrabalhadas();
                }


            });

            dialogBuilder.SetNegativeButton(Resource.String.botaoCancelarRecuperacao, delegate (object senderAlert, DialogClickEventArgs args)
            {
                // Refreshing the adapter puts the swiped row back in place.
                _adapter.NotifyDataSetChanged();
            });

            Android.App.Dialog dialog = dialogBuilder.Create();
            dialog.Show();
        }
    }
}

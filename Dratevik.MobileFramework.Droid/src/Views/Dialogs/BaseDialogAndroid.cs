/*
 * Builds one AlertDialog around a layout inflated from the current activity and reuses it on each
 * opening. Every Abre overload fills the layout's message text, and the titled ones also fill its
 * title, then shows the dialog with an Ok button that dismisses it. Subclasses only supply the
 * layout id, which must hold those text views.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;


namespace Dratevik.MobileFramework.Droid.Views.Dialogs
{
    public abstract class BaseDialogAndroid : Core.Views.Dialogs.IBaseDialog
    {
		AlertDialog _dialog;
        View _view;
        EventHandler _aoFechar;
        
        public BaseDialogAndroid(int idLayout)
        {
            // The activity that is current at construction owns the dialog for all later openings.
            var current = CrossCurrentActivity.Current.Activity;
            var dialogo = new AlertDialog.Builder(current);
            var inflate = current.LayoutInflater;

            this._view = inflate.Inflate(idLayout, null);

            dialogo.SetView(this._view);

            this._dialog = dialogo.Create();
        }

        public void Abre(string mensagem)
        {
			// An empty callback keeps OnClose non-null for the dismiss handler.
			Abre(mensagem, () => { });
        }

        public void Abre(string mensagem, Action OnClose)
        {
            // The layout needs a txtMensagem view; if it is absent, FindViewById gives null and
            // the next line throws.
            var txtMensagem = this._view.FindViewById<TextView>(Resource.Id.txtMensagem);

            txtMensagem.Text = mensagem;

            this._dialog.SetButton("Ok", (sender, args) =>
            {
                this._dialog.Dismiss();
            });

            // Runs OnClose on any dismissal, including the OK button, which calls Dismiss; the handler of an
            // earlier opening is taken off first, so only this opening's OnClose runs.
            this._dialog.DismissEvent -= this._aoFechar;
            this._aoFechar = (sender, args) =>
            {
                OnClose();
            };
            this._dialog.DismissEvent += this._aoFechar;

            this._dialog.Show();
        }

        public void Abre(string titulo, string mensagem)
        {
            Abre(titulo, mensagem, () => { });
        }

        public void Abre(string titulo, string mensagem, Action OnClose)
        {
            var txtTitulo = this._view.FindViewById<TextView>(Resource.Id.txtTitulo);
            txtTitulo.Text = titulo;
            Abre(mensagem ,OnClose);
        }
    }
}

/*
 * Shows a modal Android ProgressDialog as a loading indicator. Each Inicia overload builds a new
 * dialog on the stored context, sets its title, message and whether the user can cancel it, and
 * shows it. Finaliza dismisses whichever dialog was created last. The Titulo and Mensagem setters
 * act on that current dialog, so they can change its text while it is showing.
 */
using System;
using Android.App;
using Android.Content;

namespace Dratevik.MobileFramework.Droid.Util
{
    public class CarregamentoAndroid : Dratevik.MobileFramework.Core.Util.ICarregamento
    {
        private Android.Content.Context _context;
        private ProgressDialog _progressDialog;

        public string Mensagem
        {
            set => _progressDialog.SetMessage(value);
        }

        public string Titulo
        {
            set => _progressDialog.SetTitle(value);
        }

        /// <summary>
        /// A dialog is created here as well, so the setters and Finaliza have an object to act on
        /// before any Inicia.
        /// </summary>
        public CarregamentoAndroid(Android.Content.Context context)
        {
            _context = context;
            _progressDialog = new ProgressDialog(context);
        }


        /// <summary>
        /// Only the newest dialog is reachable here; a dialog replaced by a later Inicia is no
        /// longer referenced. Unlike Inicia, errors from Dismiss are not caught.
        /// </summary>
        public void Finaliza()
        {
            this._progressDialog.Dismiss();
        }

        public void Inicia(string titulo, string mensagem, bool cancelavel)
        {
            // Any failure while building or showing the dialog is swallowed, for example a context
            // that can no longer show windows. The call then returns with no dialog and no error.
            try
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.SetTitle(titulo);
                _progressDialog.SetMessage(mensagem);
                _progressDialog.SetCancelable(cancelavel);
                _progressDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        public void Inicia(string mensagem, bool cancelavel)
        {
            try
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.SetMessage(mensagem);
                _progressDialog.SetCancelable(cancelavel);
                _progressDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overloads that take no cancel flag and no action make the dialog non-cancelable.
        /// </summary>
        public void Inicia(string mensagem)
        {
            try
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.SetMessage(mensagem);
                _progressDialog.SetCancelable(false);
                _progressDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        public void Inicia(string titulo, string mensagem)
        {
            try
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.SetTitle(titulo);
                _progressDialog.SetMessage(mensagem);
                _progressDialog.SetCancelable(false);
                _progressDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        public void Inicia(string titulo, string mensagem, Action cancelamentoAction)
        {
            try
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.SetTitle(titulo);
                _progressDialog.SetMessage(mensagem);
                _progressDialog.SetCancelable(true);
                // When the user cancels the dialog, for example with the back key, CancelEvent
                // runs the given action. Dismiss from Finaliza does not raise it.
                _progressDialog.CancelEvent += (sender, args) =>
                {
                    cancelamentoAction.Invoke();
                };
                _progressDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        public void Inicia(string mensagem, Action cancelamentoAction)
        {
            try
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.SetMessage(mensagem);
                _progressDialog.SetCancelable(true);
                _progressDialog.CancelEvent += (sender, args) =>
                {
                    cancelamentoAction.Invoke();
                };
                _progressDialog.Show();
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Shows a horizontal, cancelable progress dialog whose bar counts kilobytes. Inicia configures and
 * shows it, Atualiza adds each chunk's byte count to a running total, and Finaliza dismisses it.
 * Inicia must run before Atualiza, because the maximum and the number format are set there.
 */
namespace Dratevik.ApontamentoColheita.Droid.Util
{
    using Android.App;
    using Android.Content;
    using System;

    public class CarregamentoDeterminado
    {
        private ProgressDialog _progressDialog;
        private Activity _activity;
        private int _progressoEmBytes;

        public CarregamentoDeterminado(Activity activity)
        {
            _activity = activity;
            _progressDialog = new ProgressDialog(activity);
        }

        public void Finaliza()
        {
            _progressDialog.Dismiss();
        }

        public void Atualiza(int progressoEmBytes)
        {
            // soma os bytes antes de converter, pois cada leitura pode trazer menos de 1 Kb
            _progressoEmBytes += progressoEmBytes;
            // Integer division truncates to whole kilobytes: reads of 600 and 700 bytes give 1300
            // / 1024 = 1.
            _progressDialog.Progress = _progressoEmBytes / 1024;
        }

        public void Inicia(string titulo, string mensagem, int max, Action cancelamentoAction)
        {
            _progressDialog.SetCancelable(true);
            _progressDialog.CancelEvent += (sender, args) =>
            {
                cancelamentoAction();
            };
            _progressDialog.SetTitle(titulo);
            _progressDialog.SetMessage(mensagem);
            _progressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            _progressDialog.Progress = 0;
            _progressDialog.SetButton(_activity.GetText(Resource.String.botaoCancelar), (sender, args) =>
            {
                // Cancel raises CancelEvent, so this button runs the same cancelamentoAction as a
                // back-press cancel.
                _progressDialog.Cancel();
            });
            // max is in bytes, so 5000 bytes gives a maximum of 4 Kb.
            _progressDialog.Max = max / 1024;
            _progressDialog.SetProgressNumberFormat(@"%d / %d Kb");

            _progressDialog.Show();
        }
    }
}

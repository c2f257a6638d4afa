using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;

namespace Dratevik.MobileFramework.Droid.Views.Dialogs
{
    /// <summary>
    /// Yes/no dialog over the DialogConfirmacao layout (txtTitulo, txtMensagem, btnSim, btnNao).
    /// Sim closes the dialog and then runs its action; Não only runs its action, which closes the
    /// dialog through Finaliza when the caller wants it.
    /// </summary>
    public class DialogConfirmacaoAndroid : Core.Views.Dialogs.IDialogConfirmacao
    {
        AlertDialog _dialog;
        View _view;
        Action _acaoSim;
        Action _acaoNao;

        public DialogConfirmacaoAndroid()
        {
            // Like BaseDialogAndroid, takes whichever activity is current at construction.
            var current = CrossCurrentActivity.Current.Activity;
            var dialogo = new AlertDialog.Builder(current);
            var inflate = current.LayoutInflater;

            this._view = inflate.Inflate(Resource.Layout.DialogConfirmacao, null);

            dialogo.SetView(this._view);

            this._dialog = dialogo.Create();

            this._view.FindViewById<Button>(Resource.Id.btnSim).Click += (sender, args) =>
            {
                Finaliza();
                _acaoSim?.Invoke();
            };

            this._view.FindViewById<Button>(Resource.Id.btnNao).Click += (sender, args) =>
            {
                _acaoNao?.Invoke();
            };
        }

        public void SetClickBotaoSim(Action acao)
        {
            _acaoSim = acao;
        }

        public void SetClickBotaoNao(Action acao)
        {
            _acaoNao = acao;
        }

        public void Abre(string mensagem)
        {
            var txtMensagem = this._view.FindViewById<TextView>(Resource.Id.txtMensagem);
            txtMensagem.Text = mensagem;

            this._dialog.Show();
        }

        public void Abre(string titulo, string mensagem)
        {
            var txtTitulo = this._view.FindViewById<TextView>(Resource.Id.txtTitulo);
            txtTitulo.Text = titulo;
            Abre(mensagem);
        }

        public void Finaliza()
        {
            this._dialog.Dismiss();
        }
    }
}

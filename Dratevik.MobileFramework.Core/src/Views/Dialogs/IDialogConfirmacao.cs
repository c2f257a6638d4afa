/*
 * Yes/no confirmation dialog: holds actions for each button, opens with a message and optional
 * title, and Finaliza closes it.
 */
using System;

namespace Dratevik.MobileFramework.Core.Views.Dialogs
{
    public interface IDialogConfirmacao
    {
        void SetClickBotaoSim(Action acao);

        void SetClickBotaoNao(Action acao);

        void Abre(string mensagem);

        void Abre(string titulo, string mensagem);

        void Finaliza();
    }
}

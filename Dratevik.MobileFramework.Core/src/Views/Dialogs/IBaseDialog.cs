/*
 * Message dialog contract: shows text with an optional title and an optional callback run when it
 * closes.
 */
using System;

namespace Dratevik.MobileFramework.Core.Views.Dialogs
{
    public interface IBaseDialog
    {
        void Abre(string mensagem);
        void Abre(string titulo, string mensagem);

        void Abre(string titulo, string mensagem, Action OnClose);
        void Abre(string mensagem, Action OnClose);
    }
}

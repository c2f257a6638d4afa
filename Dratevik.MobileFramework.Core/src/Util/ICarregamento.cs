/*
 * Contract for a progress indicator: Inicia shows it with a message and an optional title, cancel
 * flag or cancel callback, Mensagem and Titulo replace its text, and Finaliza closes it.
 */
using System;

namespace Dratevik.MobileFramework.Core.Util
{
    public interface ICarregamento
    {
        void Inicia(string mensagem);
        void Inicia(string titulo, string mensagem);

        void Inicia(string mensagem, bool cancelavel);
        void Inicia(string titulo, string mensagem, bool cancelavel);

        void Inicia(string mensagem, Action cancelamentoAction);
        void Inicia(string titulo, string mensagem, Action cancelamentoAction);

        string Mensagem { set; }
        string Titulo { set; }

        void Finaliza();
    }
}

/*
 * Key-value store for string and boolean preferences; SessaoUsuario keeps the cached login and
 * encrypted password here.
 */
namespace Dratevik.MobileFramework.Core.Util
{
    public interface IControlePreferencias
    {

        string GetInformacao(string chave);
        void ArmazenaInformacao(string chave, string informacao);
        void ArmazenaInformacao(string chave, bool valor);
        bool GetInformacaoBooleana(string chave);
    }
}

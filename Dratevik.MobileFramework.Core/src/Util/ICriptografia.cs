/*
 * Two-way text encryption; SessaoUsuario decrypts the cached password with Descriptografa.
 */
namespace Dratevik.MobileFramework.Core.Util
{
    public interface ICriptografia
    {
        string Criptografa(string texto);
        string Descriptografa(string textoCriptografado);
    }
}

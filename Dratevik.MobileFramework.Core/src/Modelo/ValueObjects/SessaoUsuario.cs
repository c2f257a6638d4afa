/*
 * Keeps the logged-in user in a static property and caches login credentials in the preferences
 * store resolved through MvvmCross. The password arrives already encrypted from the caller, is
 * stored as given, and is decrypted on read with the registered ICriptografia.
 */
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Platform;

namespace Dratevik.MobileFramework.Core.Modelo.ValueObjects
{
    public class SessaoUsuario<T>
    {
        /// <summary>
        /// Static on a generic class, so each type argument T gets its own separate user slot.
        /// </summary>
        public static T Usuario { get; set; }
        public static void SalvaDadosLoginEmCache(string login, string senhaCriptografada)
        {
            var controlePreferencias = Mvx.Resolve<IControlePreferencias>();
            controlePreferencias.ArmazenaInformacao(Constantes.CredencialLoginKey, login);
            controlePreferencias.ArmazenaInformacao(Constantes.CredencialSenhaKey, senhaCriptografada);
        }
        public static string GetLoginCache()
        {
            return Mvx.Resolve<IControlePreferencias>().GetInformacao(Constantes.CredencialLoginKey);
        }

        public static string GetSenhaCache()
        {
            var controlePreferencias = Mvx.Resolve<IControlePreferencias>();
            ICriptografia criptografia = Mvx.Resolve<ICriptografia>();


            var senha = controlePreferencias.GetInformacao(Constantes.CredencialSenhaKey);

            // A missing or blank stored password returns null without calling Descriptografa.
            if (!string.IsNullOrWhiteSpace(senha))
                return criptografia.Descriptografa(senha);

            return null;
        }
    }
}

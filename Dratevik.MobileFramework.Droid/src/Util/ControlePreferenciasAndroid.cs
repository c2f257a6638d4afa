/*
 * Reads and writes single string or boolean values in a named private SharedPreferences file. One
 * editor is created in the constructor and reused, and every write or clear commits at once.
 * Missing keys read as null for strings and false for booleans.
 */
using Android.App;
using Android.Content;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.MobileFramework.Droid.Util
{
    public class ControlePreferenciasAndroid : IControlePreferencias
    {
        private ISharedPreferences _preferences;
        private ISharedPreferencesEditor _editor;

        public ControlePreferenciasAndroid(string nomeArquivoPreferencias)
        {
            _preferences = Application.Context.GetSharedPreferences(nomeArquivoPreferencias, FileCreationMode.Private);
            _editor = _preferences.Edit();
        }

        public void LimparDadosLocais()
        {
            if (_editor != null)
            {
                // Clear removes every key in this named file, not only the keys written through
                // this instance.
                _editor.Clear();
                _editor.Commit();
            }
        }

        public void ArmazenaInformacao(string chave, string informacao)
        {
            _editor.PutString(chave, informacao);
            _editor.Commit();
        }

        public string GetInformacao(string chave)
        {
            return _preferences.GetString(chave, null);
        }

        public void ArmazenaInformacao(string chave, bool valor)
        {
            _editor.PutBoolean(chave, valor);
            _editor.Commit();
        }

        public bool GetInformacaoBooleana(string chave)
        {
            return _preferences.GetBoolean(chave, false);
        }
    }
}

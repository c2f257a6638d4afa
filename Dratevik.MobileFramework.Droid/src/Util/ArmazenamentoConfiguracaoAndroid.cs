/*
 * Stores the app's Configuracao in a private SharedPreferences file, one key per field.
 * SalvaConfiguracao writes every field and sets a flag key. GetConfiguracao returns null until
 * that flag exists, then builds a new Configuracao from the stored values. The key strings are
 * what is persisted, so renaming one leaves its old value unread.
 */
using Android.App;
using Android.Content;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;

namespace Dratevik.MobileFramework.Droid.Util
{
    public class ArmazenamentoConfiguracaoAndroid : IArmazenamentoConfiguracao
    {
        private readonly string NomeDispositivoKey = "NomeDispositivo";
        private readonly string UrlHubKey = "UrlHub";
        private readonly string CodigoEmpresaKey = "CodigoEmpresa";
        private readonly string TimeoutKey = "TimeoutKey";
        private readonly string ImpedirFechamentoKey = "ImpedirFechamento";
        private readonly string HabilitarRolagemAreaKey = "HabilitarRolagemArea";
        private readonly string DeviceIdKey = "DeviceId";
        private readonly string RegKeyERPKey = "RegKeyERP";
        private readonly string LogoCompanyKey = "LogoCompany";
        /// <summary>
        /// Written only by SalvaConfiguracao. It tells a configuration that was never saved apart
        /// from a saved one whose fields are all empty.
        /// </summary>
        private readonly string ExisteConfiguracaoKey = "ExisteConfiguracaoKey";
        private ISharedPreferences _preferences;

        public ArmazenamentoConfiguracaoAndroid()
        {
            // Every instance opens the same named file, so separate instances see each other's
            // saves.
            _preferences = Application.Context.GetSharedPreferences("configuracoesAprovacao", FileCreationMode.Private);
        }

        public Configuracao GetConfiguracao()
        {
            var configuracao = new Configuracao();

            if (_preferences.GetBoolean(ExisteConfiguracaoKey, false))
            {
                configuracao.HabilitarRolagemArea = _preferences.GetBoolean(HabilitarRolagemAreaKey, false);
                configuracao.ImpedirFechamento = _preferences.GetBoolean(ImpedirFechamentoKey, false);
                configuracao.NomeDispositivo = _preferences.GetString(NomeDispositivoKey, null);
                configuracao.UrlHub = _preferences.GetString(UrlHubKey, null);
                configuracao.IdDispositivo = _preferences.GetString(DeviceIdKey, null);

                // Zero is the default for a missing key, so a stored 0 reads back as null. A
                // TimeoutHub or CodigoEmpresa of 0 saved here comes back as null.
                var timeoutHub = _preferences.GetInt(TimeoutKey, 0);
                if (timeoutHub != 0) configuracao.TimeoutHub = timeoutHub;
                else configuracao.TimeoutHub = null;

                var codigoEmpresa = _preferences.GetInt(CodigoEmpresaKey, 0);
                if (codigoEmpresa != 0) configuracao.CodigoEmpresa = codigoEmpresa;
                else configuracao.CodigoEmpresa = null;

                // A missing string leaves the property as the new Configuracao set it.
                var chaveRegistro = _preferences.GetString(RegKeyERPKey, null);
                if (chaveRegistro != null) configuracao.ChaveRegistro = chaveRegistro;

                var logoDaEmpresa = _preferences.GetString(LogoCompanyKey, null);
                if (logoDaEmpresa != null) configuracao.LogoDaEmpresa = logoDaEmpresa;

                return configuracao;
            }

            return null;
        }

        public void SalvaConfiguracao(Configuracao configuracao)
        {
            var editor = _preferences.Edit();

            editor.PutBoolean(ExisteConfiguracaoKey, true);
            editor.PutString(NomeDispositivoKey, configuracao.NomeDispositivo);
            editor.PutString(UrlHubKey, configuracao.UrlHub);
            editor.PutBoolean(ImpedirFechamentoKey, configuracao.ImpedirFechamento);
            editor.PutBoolean(HabilitarRolagemAreaKey, configuracao.HabilitarRolagemArea);
            editor.PutString(DeviceIdKey, configuracao.IdDispositivo);

            // Null numbers and blank or whitespace-only strings remove their key instead of
            // storing an empty value, so a later read treats them as never set.
            if (configuracao.CodigoEmpresa.HasValue) editor.PutInt(CodigoEmpresaKey, configuracao.CodigoEmpresa.GetValueOrDefault()); else editor.Remove(CodigoEmpresaKey);
            if (configuracao.TimeoutHub.HasValue) editor.PutInt(TimeoutKey, configuracao.TimeoutHub.GetValueOrDefault()); else editor.Remove(TimeoutKey);
            if (!string.IsNullOrWhiteSpace(configuracao.ChaveRegistro)) editor.PutString(RegKeyERPKey, configuracao.ChaveRegistro); else editor.Remove(RegKeyERPKey);
            if (!string.IsNullOrWhiteSpace(configuracao.LogoDaEmpresa)) editor.PutString(LogoCompanyKey, configuracao.LogoDaEmpresa); else editor.Remove(LogoCompanyKey);
            // Nothing reaches storage until this Commit, which writes synchronously before
            // returning.
            editor.Commit();
        }

        
    }
}

/*
 * Holds the device settings used to reach the hub, and IsValid reports whether the device id and
 * registration key are both filled.
 */
namespace Dratevik.MobileFramework.Core.Modelo.ValueObjects
{
    public class Configuracao
    {
        public string NomeDispositivo { get; set; }
        public string IdDispositivo { get; set; }
        public string UrlHub { get; set; }
        public int? CodigoEmpresa { get; set; }
        public int? TimeoutHub { get; set; }
        public bool ImpedirFechamento { get; set; }
        public bool HabilitarRolagemArea { get; set; }
        public string ChaveRegistro { get; set; }
        public string LogoDaEmpresa { get; set; }

        public Configuracao()
        {
            // UrlHub starts as a bare scheme prefix rather than null.
            UrlHub = "http://";
        }

        public bool IsValid()
        {
            // Only these two fields are checked; null or empty fails, but whitespace-only text
            // passes.
            if (string.IsNullOrEmpty(IdDispositivo) || string.IsNullOrEmpty(ChaveRegistro))
                return false;
            return true;
        }
    }
}

/*
 * Holds a previous-supplier option tied to a scheduled operation by CodigoOperacaoProgramadaCol,
 * with the Codigo attribute on Codigo; ToString returns Descricao so lists can show it.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
    public class FornecedorAnterior : BasePOCO
    {
        [Codigo]
        public int Codigo { get; set; }

        public int CodigoOperacaoProgramadaCol { get; set; }

        public string Descricao { get; set; }

        public override string ToString()
        {
            return Descricao;
        }
    }
}

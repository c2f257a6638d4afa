/*
 * Holds a previous-product option for a scheduled operation that also records supplier and
 * operation codes, with the Codigo attribute on Codigo; ToString returns Descricao for display.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
    public class ProdutoAnterior : BasePOCO
    {
        [Codigo]
        public int Codigo { get; set; }

        public int CodigoOperacaoProgramadaCol { get; set; }

        public int CodigoFornecedor { get; set; }

        public int CodigoOperacao { get; set; }

        public string Descricao { get; set; }

        public override string ToString()
        {
            return Descricao;
        }
    }
}

/*
 * Holds a product option tied to a scheduled operation through CodigoOperacaoProgCol, with the
 * Codigo attribute on Codigo; ToString returns Descricao for display.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
    public class Produto : BasePOCO
    {
        [Codigo]
        public int Codigo { get; set; }

        public int CodigoOperacaoProgCol { get; set; }

        public string Descricao { get; set; }

        public override string ToString()
        {
            return Descricao;
        }
    }
}

/*
 * Holds a material available for a stop, with the Codigo attribute on CodigoParada rather than on
 * CodigoMaterial; Descricao and ToString both return DescricaoMaterial.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	public class Material : BasePOCO
	{
		[Codigo]
		public int CodigoParada { get; set; }

		public int CodigoMaterial { get; set; }
		
		public string DescricaoMaterial { get; set; }

        public string Descricao
        {
            get { return DescricaoMaterial; }
        }

		public override string ToString()
		{
			return DescricaoMaterial;
		}
	}
}

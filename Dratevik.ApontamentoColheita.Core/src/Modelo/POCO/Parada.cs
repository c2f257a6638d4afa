/*
 * Describes a stop type allowed for an equipment family, with the Codigo attribute on
 * CodigoAssocParadaFamiliaEquip and string flags for equipment, labor and adding inputs. ToString
 * shows DescricaoParada, and GetDescricaoTipo maps a one-letter type code to localized text.
 */
using Dratevik.ApontamentoColheita.Core.Resources;
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	public class Parada : BasePOCO
	{
		[Codigo]
		public int CodigoAssocParadaFamiliaEquip { get; set; }

		public int CodigoParada { get; set; }

		public int CodigoFamiliaEquipamento { get; set; }

		public string DescricaoParada { get; set; }

		public string DescricaoClasseParada { get; set; }

		public string TipoParada { get; set; }

		public string FlagEquipamento { get; set; }

		public string FlagMaoObra { get; set; }

		public string FlagAdicionarInsumo { get; set; }
		
		public override string ToString()
		{
			return DescricaoParada;
		}

		public static string GetDescricaoTipo(string tipoParada)
		{
			// Matching is exact and case-sensitive, so "m", null or any other value falls through
			// to the not-defined text.
			switch (tipoParada)
			{
				case "M":
					return AppResource.textParadaMecanica;
				case "O":
					return AppResource.textParadaOperacional;
				case "A":
					return AppResource.textParadaAdministrativa;
				default:
					return AppResource.textParadaNaoDefinida;
			}
		}
	}
}

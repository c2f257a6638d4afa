/*
 * Describes one equipment entry for an operation front, with the Codigo attribute on
 * CodigoAssocEquipFrenteOper, its family, supplier, optional validity dates and capacity; ToString
 * shows Descricao, returning null when Descricao is null.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	public class Equipamento : BasePOCO
	{
		[Codigo]
		public int CodigoAssocEquipFrenteOper { get; set; }

		public int CodigoEquipamento { get; set; }
		
		public int CodigoFrenteOperacao { get; set; }
		
		public string Descricao { get; set; }

		public string DescricaoFamilia { get; set; }

		public int CodigoFamiliaEquipamento { get; set; }
		
		public int CodigoFornecedor { get; set; }

		public DateTime? DataInicio { get; set; }

		public DateTime? DataFim { get; set; }

		public decimal ValorCapacidade { get; set; }

		public override string ToString()
		{
			return Descricao;
		}
	}
}

/*
 * Describes a work shift for a supplier, with optional start and end times and a stored hour count
 * that is not computed from them; ToString returns Descricao.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
    public class Turno : BasePOCO
    {
		[Codigo]
		public int Codigo { get; set; }
		
		public string Descricao { get; set; }
		
		public int CodigoFornecedor { get; set; }
		
		public DateTime? HoraInicio { get; set; }
		
		public DateTime? HoraFim { get; set; }
		
		public int NumeroHoras { get; set; }

		public override string ToString()
		{
			return Descricao;
		}
	}
}

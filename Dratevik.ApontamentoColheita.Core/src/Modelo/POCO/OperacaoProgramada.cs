/*
 * Holds a scheduled operation with its service order, location parts, planned and realized
 * production, volume and string flags. Local joins Regiao, Projeto and Talhao into one display
 * string, and ToString returns DescricaoOperacao.
 */
using Dratevik.ApontamentoColheita.Core.Modelo.Types;
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System;
using System.Text;
using System.Xml.Serialization;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
    public class OperacaoProgramada : BasePOCO
    {
		[Codigo]
        public int Codigo { get; set; }

        public int CodigoOS { get; set; }
		
		public string DescricaoOS { get; set; }

		public string Atividade { get; set; }

		public string DescricaoOperacao { get; set; }

		public string Regiao { get; set; }

		public string Projeto { get; set; }

		public string Talhao { get; set; }

		public DateTime? DataPrevista { get; set; }
		
		public int? CodigoUsuarioResponsavel { get; set; }
		
		public string UsuarioResponsavel { get; set; }
		
		public int? CodigoFornecedor { get; set; }

		public decimal? ProducaoPrevista { get; set; }

		public decimal? ProducaoRealizada { get; set; }

		public SimNaoType? FlagMecanizado { get; set; }

		public string TipAtividade { get; set; }

		public int? CodigoUnidade { get; set; }

		public int? CodigoUnidadeGestao { get; set; }

		public decimal? VlrVolumeArvore { get; set; }

		public string FlagCtoOperacao { get; set; }

		public string Local
		{
			get
			{
                StringBuilder local = new StringBuilder();

                // Regiao is appended as it is, even when blank. StringBuilder.Append adds nothing
                // for a null string, so without a Regiao the result starts with the separator:
                // Projeto P1 alone gives " - P1".
                local.Append(Regiao);

                // A null or whitespace part is skipped together with its separator, so Regiao R1,
                // a blank Projeto and Talhao T3 give "R1 - T3".
                if (!string.IsNullOrWhiteSpace(Projeto))
                {
                    local.Append(" - ");
                    local.Append(Projeto);
                }

                if (!string.IsNullOrWhiteSpace(Talhao))
                {
                    local.Append(" - ");
                    local.Append(Talhao);
                }

                return local.ToString();
            }
		}

		public string FlagApontaToras { get; set; }

		public override string ToString()
		{
			return DescricaoOperacao;
		}
	}
}

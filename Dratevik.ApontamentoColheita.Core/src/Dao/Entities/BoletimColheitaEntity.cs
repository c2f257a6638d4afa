/*
 * Extends the stop-record mapping with harvest-production columns on the same CTL_BOLETIM_COLHEITA
 * table. sqlite-net reads and writes the inherited columns and key together with these. A harvest
 * bulletin and a stop bulletin therefore share one table and one auto-increment key sequence.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CTL_BOLETIM_COLHEITA")]
    public class BoletimColheitaEntity : BoletimParadaEntity
    {
        [Column("REF_BOLETIM_DISPOSITIVO")]
        public string RefBoletimDispositivo { get; set; }


        /// <summary>
        /// Same column name as the key of PLA_OPERACAO_PROGRAMADA_COL in OperacaoProgramadaEntity.
        /// </summary>
        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int? CodigoOperacaoProgramadaCol { get; set; }

        [Column("CD_TURNO")]
        public int? CodigoTurno { get; set; }

        [Column("QTD_PRODUCAO")]
        public int? QtdProducao { get; set; }

        [Column("VLR_VOLUME_APONTADO")]
        public decimal? VlrVolumeApontado { get; set; }

        [Column("VLR_PRODUCAO")]
        public decimal? VlrProducao { get; set; }

        [Column("CD_PRODUTO")]
        public int? CodigoProduto { get; set; }

        [Column("NRO_RECURSOS")]
        public int? NroRecursos { get; set; }

        /// <summary>
        /// Stored as text, not bool, as is each flag column in these entities, so comparisons must
        /// match the stored string.
        /// </summary>
        [Column("FLAG_CTO_OPERACAO")]
        public string FlagCtoOperacao { get; set; }

        /// <summary>
        /// These three columns share their names with the CFG_OPERACAO_ANTERIOR,
        /// CFG_FORNECEDOR_ANTERIOR and CFG_PRODUTO_ANTERIOR rows.
        /// </summary>
        [Column("CD_OPERACAO_ANTERIOR")]
        public int? CodigoOperacaoAnterior { get; set; }

        [Column("CD_FORNECEDOR_ANTERIOR")]
        public int? CodigoFornecedorAnterior { get; set; }

        [Column("CD_PRODUTO_ANTERIOR")]
        public int? CodigoProdutoAnterior { get; set; }

        [Column("CD_FRENTE_OPERACAO")]
        public int? CodigoFrenteOperacao { get; set; }
        
        [Column("FLAG_TRANSFERIDO")]
        public string FlagTransferido { get; set; }
      

        [Column("DCR_OBSERVACAO")]
        public string Observacao { get; set; }

        [Column("TIP_BOLETIM")]
        public string TipBoletim { get; set; }

        [Column("QTD_TORAS")]
        public decimal? QtdToras { get; set; }

        [Column("AUX_REF_BOLETIMDISPOSITIVO")]
        public string AuxRefBoletimDispositivo { get; set; }



    }
}

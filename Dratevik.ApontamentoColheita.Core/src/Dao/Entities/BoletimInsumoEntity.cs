/*
 * Maps the supplies used on a harvest bulletin; CD_BOLETIM_COLHEITA holds the key of a
 * CTL_BOLETIM_COLHEITA row.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CTL_BOLETIM_INSUMO_COL")]
    public class BoletimInsumoEntity : IEntity
    {
        /// <summary>
        /// Nullable so new rows can leave it null; with AutoIncrement, sqlite-net fills in the
        /// generated key on insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Column("CD_BOLETIM_INSUMO_COL")] 
        public int? CodigoBoletimInsumoCol { get; set; }

        [Column("CD_BOLETIM_COLHEITA")]
        public int? CodigoBoletimColheita { get; set; }

        [Column("CD_MATERIAL")]
        public int? CodigoMaterial { get; set; }

        [Column("CD_PARADA_MATERIAL")]
        public int? CodigoParadaMaterial { get; set; }

        [Column("QTD_UTILIZADA")]
        public decimal? QtdUtilizada { get; set; }

        [Column("DCR_OBSERVACAO")]
        public string Observacao { get; set; }

        [Column("CD_UNIDADE_INSUMO")]
        public int? CodigoUnidadeInsumo { get; set; }

    }
}

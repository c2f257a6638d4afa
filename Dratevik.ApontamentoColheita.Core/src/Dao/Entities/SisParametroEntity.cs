/*
 * Maps system parameters as code, description and value.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("SIS_PARAMETRO")]
    public class SisParametroEntity : IEntity
    {
        [PrimaryKey]
        [Column("CD_PARAMETRO")]
        public int Codigo { get; set; }

        [Column("DCR_PARAMETRO")]
        public string Descricao { get; set; }

        /// <summary>
        /// The value is text whatever it represents, so numeric or flag parameters need converting
        /// when read.
        /// </summary>
        [Column("DCR_VLR_PARAMETRO")]
        public string Valor { get; set; }
    }
}

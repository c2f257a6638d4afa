/*
 * Maps the local SQLite table that pairs a programmed harvest operation code with an equipment
 * family code, one row per association.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_ASSOC_FAM_EQUIP_OPER_PROG")]
    public class AssocFamiliaEquipOpeProgEntity : IEntity
    {
        /// <summary>
        /// Not auto-increment, so the key has to be set before insert.
        /// </summary>
        [PrimaryKey]
        [Column("CD_ASSOC_FAM_EQUIP_OPER_PROG")]
        public int Codigo { get; set; }
        
        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int CodigoOperacaoProgramadaCol { get; set; }
        

        [Column("CD_FAMILIA_EQUIPAMENTO")]
        public int CodigoFamiliaEquipamento { get; set; }
    }
}

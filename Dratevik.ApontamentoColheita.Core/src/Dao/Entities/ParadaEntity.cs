using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    /// <summary>
    /// Maps stop reasons per equipment family, with class, type and flags for equipment, labour and
    /// adding supplies.
    /// </summary>
    [Table("CFG_PARADA")]
    public class ParadaEntity : IEntity
    {
        /// <summary>
        /// Keyed by the stop–family association, so one CodigoParada repeats for each family it
        /// applies to.
        /// </summary>
        [PrimaryKey]
        [Column("CD_ASSOC_PARADA_FAMILIA_EQUIP")]
        public int CodigoAssocParadaFamiliaEquip { get; set; }

        [Column("CD_PARADA")]
        public int CodigoParada { get; set; }

        [Column("CD_FAMILIA_EQUIPAMENTO")]
        public int CodigoFamiliaEquipamento { get; set; }

        [Column("DCR_PARADA")]
        public string DescricaoParada { get; set; }

        [Column("DCR_CLASSE_PARADA")]
        public string DescricaoClasseParada { get; set; }

        [Column("TIP_PARADA")]
        public string TipoParada { get; set; }

        /// <summary>
        /// All three flags are stored as text, not bool.
        /// </summary>
        [Column("FLAG_EQUIPAMENTO")]
        public string FlagEquipamento { get; set; }

        [Column("FLAG_MAO_OBRA")]
        public string FlagMaoObra { get; set; }

        [Column("FLAG_ADICIONAR_INSUMO")]
        public string FlagAdicionarInsumo { get; set; }
    }
}

/*
 * Maps materials listed under a stop code; no property is a primary key, so a material may repeat
 * under several stops.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_MATERIAL")]
    public class MaterialEntity : IEntity
    {
        [Column("CD_PARADA")]
        public int CodigoParada { get; set; }

        [Column("CD_MATERIAL")]
        public int CodigoMaterial { get; set; }

        [Column("DCR_MATERIAL")]
        public string DescricaoMaterial { get; set; }
    }
}

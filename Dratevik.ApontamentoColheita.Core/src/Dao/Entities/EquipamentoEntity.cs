/*
 * Maps equipment assigned to operation fronts, one row per association; each row also carries the
 * equipment's family, supplier, validity dates and capacity.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_EQUIPAMENTO")]
    public class EquipamentoEntity : IEntity
    {
        /// <summary>
        /// The key is the association, not the equipment, so the same CodigoEquipamento can occur
        /// in several rows, for example once per front.
        /// </summary>
        [PrimaryKey]
        [Column("CD_ASSOC_EQUIP_FRENTE_OPER")]
        public int CodigodAssocEquipFrenteOper { get; set; }

        [Column("CD_EQUIPAMENTO")]
        public int CodigoEquipamento { get; set; }

        [Column("CD_FRENTE_OPERACAO")]
        public int CodigoFrenteOperacao { get; set; }

        [Column("DCR_EQUIPAMENTO")]
        public string Descricao { get; set; }

        [Column("DCR_FAMILIA_EQUIPAMENTO")]
        public string DescricaoFamilia { get; set; }

        [Column("CD_FAMILIA_EQUIPAMENTO")]
        public int CodigoFamiliaEquipamento { get; set; }

        [Column("CD_FORNECEDOR")]
        public int CodigoFornecedor { get; set; }

        /// <summary>
        /// Validity dates are kept as text.
        /// </summary>
        [Column("DATA_INICIO")]
        public string DataInicio { get; set; }

        [Column("DATA_FIM")]
        public string DataFim { get; set; }

        [Column("VLR_CAPACIDADE")]
        public decimal ValorCapacidade { get; set; }
    }
}

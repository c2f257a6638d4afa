/*
 * Maps operation fronts with their supplier and per-front settings for consistency checks,
 * required operator and duration rule.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("PLA_FRENTE_OPERACAO")]
    public class FrenteOperacaoEntity : IEntity
    {
        [PrimaryKey]
        [Column("CD_FRENTE_OPERACAO")]
        public int Codigo { get; set; }

        [Column("DCR_FRENTE_OPERACAO")]
        public string Descricao { get; set; }

        /// <summary>
        /// Same column name as the supplier code in CFG_TURNO and CFG_EQUIPAMENTO.
        /// </summary>
        [Column("CD_FORNECEDOR")]
        public int CodigoFornecedor { get; set; }

        /// <summary>
        /// All three settings are text values; nothing in this mapping interprets them.
        /// </summary>
        [Column("FLAG_IGNORAR_CONSISTENCIAS")]
        public string FlagIgnorarConsistencias { get; set; }

        [Column("FLAG_OPERADOR_OBRIGATORIO")]
        public string FlagOperadorObrigatorio { get; set; }

        [Column("TIP_REGRA_CALCULO_DURACAO")]
        public string TipRegraCalculoDuracao { get; set; }

    }
}

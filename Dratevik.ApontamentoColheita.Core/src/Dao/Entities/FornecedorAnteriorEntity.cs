/*
 * Maps previous suppliers offered per programmed operation code.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_FORNECEDOR_ANTERIOR")]
    public class FornecedorAnteriorEntity : IEntity
    {
        /// <summary>
        /// No property is marked PrimaryKey, so nothing here stops one supplier code from repeating
        /// across operations.
        /// </summary>
        [Column("CD_FORNECEDOR")]
        public int Codigo { get; set; }

        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int CodigoOperacaoProgramadaCol { get; set; }

        [Column("DCR_FORNECEDOR")]
        public string Descricao { get; set; }
    }
}

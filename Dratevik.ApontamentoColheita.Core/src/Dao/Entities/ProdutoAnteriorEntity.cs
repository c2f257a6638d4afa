/*
 * Maps previous products offered for a combination of programmed operation, supplier and previous
 * operation; no property is marked primary key.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_PRODUTO_ANTERIOR")]
    public class ProdutoAnteriorEntity : IEntity
    {
        [Column("CD_PRODUTO")]
        public int Codigo { get; set; }

        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int CodigoOperacaoProgramadaCol { get; set; }

        /// <summary>
        /// The supplier and operation codes share column names with the previous-supplier and
        /// previous-operation tables.
        /// </summary>
        [Column("CD_FORNECEDOR")]
        public int CodigoFornecedor { get; set; }

        [Column("CD_OPERACAO")]
        public int CodigoOperacao { get; set; }

        [Column("DCR_PRODUTO")]
        public string Descricao { get; set; }
    }
}

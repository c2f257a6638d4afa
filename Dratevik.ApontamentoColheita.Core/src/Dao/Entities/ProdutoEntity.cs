/*
 * Maps products per programmed operation.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_PRODUTO")]
    public class ProdutoEntity : IEntity
    {
        /// <summary>
        /// The primary key is the product code alone, so each product is stored once and tied to a
        /// single operation code.
        /// </summary>
        [PrimaryKey]
        [Column("CD_PRODUTO")]
        public int Codigo { get; set; }

        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int CodigoOperacaoProgCol { get; set; }

        [Column("DCR_PRODUTO")]
        public string Descricao { get; set; }
    }
}

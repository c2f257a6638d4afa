/*
 * Maps previous operations offered per programmed operation code.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_OPERACAO_ANTERIOR")]
    public class OperacaoAnteriorEntity : IEntity
    {
        /// <summary>
        /// Not a primary key; the same operation code may appear under several programmed
        /// operations.
        /// </summary>
        [Column("CD_OPERACAO")]
        public int Codigo { get; set; }

        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int CodigoOperacaoProgramadaCol { get; set; }

        [Column("DCR_OPERACAO")]
        public string Descricao { get; set; }
    }
}

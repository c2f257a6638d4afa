/*
 * Maps employees linked to an operation front, with the association code and validity dates.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_FUNCIONARIO")]
    public class FuncionarioEntity : IEntity
    {
        /// <summary>
        /// Because CD_FUNCIONARIO is the primary key, each employee has one row, so each employee
        /// holds a single front association here.
        /// </summary>
        [PrimaryKey]
        [Column("CD_FUNCIONARIO")]
        public int? Codigo { get; set; }

        [Column("CD_FRENTE_OPERACAO")]
        public int CodigoFrenteOperacao { get; set; }

        [Column("CD_ASSOC_FRENTE_OPER_FUNCIO")]
        public int CodigoAssocFrenteOperFuncio { get; set; }

        [Column("DCR_NOME_FUNCIONARIO")]
        public string Nome { get; set; }

        [Column("DATA_INICIO")]
        public string DataInicio { get; set; }

        [Column("DATA_FIM")]
        public string DataFim { get; set; }
    }
}

/*
 * Maps application users with their employee link, login, password, language, and leader and
 * configuration flags.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("SEG_USUARIO")]
    public class UsuarioEntity : IEntity
    {
        /// <summary>
        /// The key is not auto-increment, so user codes must be set before insert.
        /// </summary>
        [Column("CD_USUARIO")]
        [PrimaryKey]
        public int Codigo { get; set; }



        [Column("CD_FUNCIONARIO")]
        public int CodigoFuncionario { get; set; }

        [Column("DCR_USUARIO")]
        public string Nome { get; set; }

        [Column("DCR_LOGIN")]
        public string Login { get; set; }

        [Column("DCR_SENHA")]
        public string Senha { get; set; }

        [Column("CD_LANGUAGE")]
        public string Lingua { get; set; }

        /// <summary>
        /// Despite the Is prefix, both flags are strings, not bool, so tests must compare text.
        /// </summary>
        [Column("FLAG_LIDER")]
        public string IsLider { get; set; }

        [Column("FLAG_CONFIG")]
        public string IsConfig { get; set; }


    }
}

/*
 * Maps links between users and management units, one row per user–unit pair.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{ 
    [Table("CFG_ASSOC_USUARIO_UNID_GESTAO")]
    public class UsuarioUnidadeGestaoEntity : IEntity
    {
         /// <summary>
         /// All columns are nullable ints; the key is not auto-increment, so it must be set for
         /// each insert.
         /// </summary>
         [PrimaryKey]
        [Column("CD_ASSOC_USUARIO_UNID_GESTAO")]
        public int? Codigo { get; set; }

        [Column("CD_USUARIO")]
        public int? CodigoUsuario { get; set; }
        
        [Column("CD_UNIDADE_GESTAO")]
        public int? CodigoUnidadeGestao { get; set; }
    }
}

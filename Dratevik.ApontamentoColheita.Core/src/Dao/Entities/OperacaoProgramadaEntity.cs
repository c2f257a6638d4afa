/*
 * Maps programmed harvest operations: service order, activity, location text, planned date,
 * planned and realised production, responsible user, supplier and management units. Its key is the
 * CD_OPERACAO_PROGRAMADA_COL value that bulletins, products, equipment-family links and the
 * previous-value lookups store.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("PLA_OPERACAO_PROGRAMADA_COL")]
    public class OperacaoProgramadaEntity : IEntity
    {
        /// <summary>
        /// Not auto-increment, so the code has to be set before insert.
        /// </summary>
        [PrimaryKey]
        [Column("CD_OPERACAO_PROGRAMADA_COL")]
        public int Codigo { get; set; }

        [Column("CD_ORDEM_SERVICO")]
        public int CodigoOS { get; set; }

        [Column("DCR_ORDEM_SERVICO")]
        public string DescricaoOS { get; set; }

        [Column("DCR_ATIVIDADE")]
        public string Atividade { get; set; }

        [Column("DCR_OPERACAO")]
        public string DescricaoOperacao { get; set; }

        /// <summary>
        /// Region, project and plot are text, not numeric codes.
        /// </summary>
        [Column("ID_REGIAO")]
        public string Regiao { get; set; }

        [Column("ID_PROJETO")]
        public string Projeto { get; set; }

        [Column("CD_TALHAO")]
        public string Talhao { get; set; }

        [Column("DATA_PREVISTA")]
        public string DataPrevista { get; set; }

        /// <summary>
        /// Nullable, so a missing forecast reads as null, not zero.
        /// </summary>
        [Column("VLR_PRODUCAO_PREVISTA")]
        public decimal? ProducaoPrevista { get; set; }

        [Column("VLR_PRODUCAO_REALIZADA")]
        public decimal? ProducaoRealizada { get; set; }

        [Column("CD_USUARIO_RESPONSAVEL")]
        public int? CodigoUsuarioResponsavel { get; set; }

        [Column("DCR_USUARIO_RESPONSAVEL")]
        public string UsuarioResponsavel { get; set; }

        [Column("CD_FORNECEDOR")]
        public int? CodigoFornecedor { get; set; }

        [Column("FLAG_MECANIZADO")]
        public string FlagMecanizado { get; set; }

        [Column("TIP_ATIVIDADE")]
        public string TipAtividade { get; set; }

        [Column("VLR_VOLUME_ARVORE")]
        public decimal? VlrVolumeArvore { get; set; }

        /// <summary>
        /// The unit and management-unit codes use the same columns as BoletimParadaEntity.
        /// </summary>
        [Column("CD_UNIDADE")]
        public int? CodigoUnidade { get; set; }

        [Column("CD_UNIDADE_GESTAO")]
        public int? CodigoUnidadeGestao { get; set; }

        /// <summary>
        /// Shares its column name with the flag on CTL_BOLETIM_COLHEITA.
        /// </summary>
        [Column("FLAG_CTO_OPERACAO")]
        public string FlagCtoOperacao { get; set; }

        [Column("FLAG_APONTA_TORAS")]
        public string FlagApontaToras { get; set; }
    }
}

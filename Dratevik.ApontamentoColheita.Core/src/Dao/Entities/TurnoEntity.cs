/*
 * Maps work shifts per supplier with start and end times and length in hours.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CFG_TURNO")]
    public class TurnoEntity : IEntity
    {
        [PrimaryKey]
        [Column("CD_TURNO")]
        public int Codigo { get; set; }

        [Column("DCR_TURNO")]
        public string Descricao { get; set; }

        [Column("CD_FORNECEDOR")]
        public int CodigoFornecedor { get; set; }

        /// <summary>
        /// Times are text and the hour count is a separate stored integer, so nothing here keeps
        /// the two in step.
        /// </summary>
        [Column("HORA_INICIO_TURNO")]
        public string HoraInicio { get; set; }

        [Column("HORA_FIM_TURNO")]
        public string HoraFim { get; set; }

        [Column("NUM_HORAS_TURNO")]
        public int NumeroHoras { get; set; }
    }
}

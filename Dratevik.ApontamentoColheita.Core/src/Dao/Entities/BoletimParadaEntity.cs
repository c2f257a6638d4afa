/*
 * Maps the base columns of CTL_BOLETIM_COLHEITA, the table also used by BoletimColheitaEntity,
 * which adds production columns on top. Start and end times and the operation date are kept as
 * text, and hour-meter readings as nullable decimals.
 */
using Dratevik.MobileFramework.Core.Dao.Entities;
using SQLite;

namespace Dratevik.ApontamentoColheita.Core.Dao.Entities
{
    [Table("CTL_BOLETIM_COLHEITA")]
    public class BoletimParadaEntity : IEntity
    {

        /// <summary>
        /// Left null for new rows; sqlite-net writes the generated key back into it after insert,
        /// and BoletimColheitaEntity inherits this key.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Column("CD_BOLETIM_COLHEITA")]
        public int? Codigo { get; set; }

        [Column("CD_BOLETIM_COLHEITA_OPERACAO")]
        public int? CodigoBoletimColheitaOperacao { get; set; }

        [Column("CD_UNIDADE_GESTAO")]
        public int? CodigoUnidadeGestao { get; set; }

        [Column("CD_UNIDADE")]
        public int? CodigoUnidade { get; set; }

        /// <summary>
        /// Dates are strings, so ordering or range checks on them depend on the stored text format.
        /// </summary>
        [Column("DATA_HORA_INI_OPERACAO")]
        public string DataHoraIniOperacao { get; set; }

        [Column("DATA_HORA_FIM_OPERACAO")]
        public string DataHoraFimOperacao { get; set; }

        [Column("FLAG_HORIMETRO_QUEBRADO")]
        public string FlagHorimetroQuebrado { get; set; }

        [Column("NUM_HORIMETRO_INI")]
        public decimal? NumHorimetroIni { get; set; }

        [Column("NUM_HORIMETRO_FIM")]
        public decimal? NumHorimetroFim { get; set; }

        [Column("CD_PARADA")]
        public int? CdParada { get; set; }

        [Column("CD_ASSOC_PARADA")]
        public int? CodigoAssocParada { get; set; }
        
        [Column("QTD_DURACAO")]
        public decimal? QtdDuracao { get; set; }

        [Column("CD_FUNCIONARIO_OPERADOR")]
        public int? CodigoFuncionarioOperador { get; set; }

        [Column("CD_FUNCIONARIO_DIGITADOR")]
        public int? CodigoFuncionarioDigitador { get; set; }

        [Column("CD_EQUIPAMENTO")]
        public int? CodigoEquipamento { get; set; }

        [Column("CD_ASSOC_EQUIPAMENTO")]
        public int? CodigoAssocEquipamento { get; set; }

        [Column("DATA_OPERACAO")]
        public string DataOperacao { get; set; }

        /// <summary>
        /// Has no Column attribute, so sqlite-net maps it to a column named after the property and
        /// stores it as an integer.
        /// </summary>
        public bool FoiEnviadoParaOServidor { get; set; }

    }
}

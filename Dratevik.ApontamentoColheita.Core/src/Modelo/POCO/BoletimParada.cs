/*
 * Models one stop record and its XML form. Dates and hour-meter readings live in XmlIgnore
 * properties whose setters copy each value into a string or decimal twin that carries the XML
 * element name. A value must therefore be assigned through the typed property to reach the XML,
 * and deserialization fills only the twins. Assigning ObjParada or ObjEquipamento likewise copies
 * their codes into the serialized code fields. The second constructor seeds a record from a parent
 * BoletimColheita, and equality is decided by Codigo when the other record has one.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	[XmlInclude(typeof(BoletimColheita))]
	public class BoletimParada : BasePOCO
	{
		[XmlIgnore]
		private DateTime? _dataHoraIniOperacao;
		[XmlIgnore]
		private DateTime? _dataHoraFimOperacao;
		private string _flagHorimetroQuebrado;
		[XmlIgnore]
		private decimal? _horimetroInicio;
		[XmlIgnore]
		private decimal? _horimetroFim;
        [XmlIgnore]
        private DateTime? _dataOperacao;
        [XmlIgnore]
		private Parada _objParada;
		[XmlIgnore]
		private Equipamento _objEquipamento;

		[Codigo]
		[XmlIgnore]
		public int? Codigo { get; set; }

		[XmlIgnore]
		public DateTime? DataHoraIniOperacao
		{
			get
			{
				return _dataHoraIniOperacao;
			}
			set
			{
				_dataHoraIniOperacao = value;

				// A null assignment leaves DataHoraInicioString at its last value instead of
				// clearing it; the other date and hour-meter setters behave the same way.
				if (_dataHoraIniOperacao != null)
				{
					// ToString without a culture uses the current culture, and ':' in a custom
					// format is that culture's time separator. HH is the 24-hour clock, so 2:05 PM
					// is written as 14:05:00.
					DataHoraInicioString = _dataHoraIniOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss");
				}
			}
		}

		[XmlElement("DATA_HORA_INI_OPERACAO")]
		public string DataHoraInicioString { get; set; }

		[XmlIgnore]
		public DateTime? DataHoraFimOperacao
		{
			get
			{
				return _dataHoraFimOperacao;
			}
			set
			{
				_dataHoraFimOperacao = value;

				if (_dataHoraFimOperacao != null)
				{
					DataHoraFimString = _dataHoraFimOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss");
				}
			}
		}

		[XmlElement("DATA_HORA_FIM_OPERACAO")]
		public string DataHoraFimString { get; set; }

		[XmlElement("FLAG_HORIMETRO_QUEBRADO")]
		public string FlagHorimetroQuebrado
		{
			get
			{
				return _flagHorimetroQuebrado;
			}
			set
			{
				_flagHorimetroQuebrado = value;
			}
		}

		[XmlIgnore]
		public decimal? HorimetroInicio
		{
			get
			{
				return _horimetroInicio;
			}
			set
			{
				_horimetroInicio = value;

				if (_horimetroInicio != null)
				{
					// Only a non-null reading is copied into the serialized NumHorimetroIni.
					NumHorimetroIni = _horimetroInicio.Value;
				}
			}
		}

		[XmlElement("NUM_HORIMETRO_INI")]
		public decimal? NumHorimetroIni { get; set; }

		[XmlIgnore]
		public decimal? HorimetroFim
		{
			get
			{
				return _horimetroFim;
			}
			set
			{
				_horimetroFim = value;

				if (_horimetroFim != null)
				{
					NumHorimetroFim = _horimetroFim.Value;
				}
			}
		}

		[XmlElement("NUM_HORIMETRO_FIM")]
		public decimal? NumHorimetroFim { get; set; }

		[XmlElement("QTD_DURACAO")]
		public decimal? QtdDuracao { get; set; }

		[XmlElement("CD_FUNCIONARIO_DIGITADOR")]
		public int? CodigoFuncionarioDigitador { get; set; }

		[XmlElement("CD_FUNCIONARIO_OPERADOR")]
		public int? CodigoFuncionarioOperador { get; set; }

		[XmlIgnore]
		public int? CodigoBoletimColheitaOperacao { get; set; }

		[XmlElement("REF_BOLETIM_PROD_DISPOSITIVO")]
		public string RefBoletimColheitaDispositivo { get; set; }

		[XmlElement("CD_UNIDADE")]
		public int? CodigoUnidade { get; set; }

		[XmlElement("CD_UNIDADE_GESTAO")]
		public int? CodigoUnidadeGestao { get; set; }

		[XmlElement("TIP_BOLETIM")]
		public string TipBoletim { get; set; }

		[XmlIgnore]
		public bool FoiEnviadoParaOServidor { get; set; }

        [XmlIgnore]
        public DateTime? DataOperacao
        {
            get { return _dataOperacao; }
            set
            {
                _dataOperacao = value;
                if(_dataOperacao.HasValue)
                {
                    DataOperacaoString = _dataOperacao.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
        }

        /// <summary>
        /// With IsNullable=false, a null string makes the serializer leave the element out rather
        /// than write a nil element.
        /// </summary>
        [XmlElement("DATA_OPERACAO", IsNullable=false)]
        public string DataOperacaoString { get; set; }

        [XmlElement("CD_PARADA")]
		public int? CodigoParada { get; set; }

		[XmlIgnore]
		public int? CodigoAssocParada { get; set; }

		[XmlIgnore]
		public Parada ObjParada
		{
			get
			{
				return _objParada;
			}
			set
			{
				_objParada = value;

				// Assigning null leaves CodigoParada and CodigoAssocParada as they were.
				if (_objParada != null)
				{
					CodigoParada = _objParada.CodigoParada;
					CodigoAssocParada = _objParada.CodigoAssocParadaFamiliaEquip;
				}
			}
		}

		[XmlIgnore]
		public bool HasInsumo
		{
			get
			{
				// Returns false both when the list is null and when it is empty.
				return ListaBoletinsInsumo != null && ListaBoletinsInsumo.Count > 0;
			}
		}

		/// <summary>
		/// XmlElement on a collection writes each insumo as a repeated CTL_IMPORT_INSUMO_COL
		/// element directly inside this record, with no wrapping element.
		/// </summary>
		[XmlElement("CTL_IMPORT_INSUMO_COL")]
		public ObservableCollection<BoletimInsumo> ListaBoletinsInsumo { get; set; }
		
		[XmlElement("CD_EQUIPAMENTO")]
		public int? CodigoEquipamento { get; set; }

		[XmlIgnore]
		public int? CodigoAssocEquipamento { get; set; }
		
		/// <summary>
		/// This public read/write property has no XmlIgnore, so it is serialized as well, as an
		/// element named after the property, next to CD_EQUIPAMENTO.
		/// </summary>
		public Equipamento ObjEquipamento
		{
			get
			{
				return _objEquipamento;
			}
			set
			{
				_objEquipamento = value;

				if (_objEquipamento != null)
				{
					CodigoEquipamento = _objEquipamento.CodigoEquipamento;
					CodigoAssocEquipamento = _objEquipamento.CodigoAssocEquipFrenteOper;
				}
			}
		}

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances while
		/// deserializing.
		/// </summary>
		public BoletimParada()
		{
		}

		/// <summary>
		/// boletimPai must not be null. ObjEquipamento is assigned through its setter, so
		/// CodigoEquipamento and CodigoAssocEquipamento are also filled when the parent has
		/// equipment.
		/// </summary>
		public BoletimParada(BoletimColheita boletimPai)
		{
			CodigoBoletimColheitaOperacao = boletimPai.Codigo;
			CodigoFuncionarioDigitador = boletimPai.CodigoFuncionarioDigitador;
			CodigoFuncionarioOperador = boletimPai.CodigoFuncionarioOperador;
			ObjEquipamento = boletimPai.ObjEquipamento;
			CodigoUnidade = boletimPai.CodigoUnidade;
			CodigoUnidadeGestao = boletimPai.CodigoUnidadeGestao;
		}

		/// <summary>
		/// Runtime types must match exactly, so a record never equals an instance of a derived
		/// type. When the other record's Codigo is set, only Codigo decides: 5 against 5 is true,
		/// and 5 against a null Codigo here is false. Otherwise base.Equals decides.
		/// </summary>
		public override bool Equals(object objeto)
		{
			if (objeto == null || GetType() != objeto.GetType())
			{
				return false; // se não temos a propriedade, nem do mesmo tipo, não são iguais.
			}

			BoletimParada boletimParada = (BoletimParada)objeto;
			if (boletimParada.Codigo != null)
			{
				return boletimParada.Codigo == this.Codigo;
			}
			return base.Equals(objeto);
		}
	}
}

/*
 * Holds one harvest bulletin for XML serialization under the CTL_IMPORT_COLHEITA root, extending
 * BoletimParada with production, shift, front and previous-operation codes. Members marked
 * XmlIgnore hold in-app state only and are left out of the XML. The ObjTurno and ObjFrenteOperacao
 * setters copy the assigned object's Codigo into CodigoTurno and CodigoFrenteOperacao. The
 * serialized codes therefore follow whichever object was last assigned. The constructor starts
 * ListaBoletinsParada empty, so callers can add stop records without a null check.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	[XmlRoot("CTL_IMPORT_COLHEITA")]
	public class BoletimColheita : BoletimParada
	{
		[XmlElement("REF_BOLETIM_DISPOSITIVO")]
		public string RefBoletimDispositivo { get; set; }

		[XmlElement("CD_OPERACAO_PROGRAMADA_COL")]
		public int? CodigoOperacaoProgramadaCol { get; set; }

		[XmlElement("CD_FRENTE_OPERACAO")]
		public int? CodigoFrenteOperacao { get; set; }

		[XmlElement("CD_TURNO")]
		public int? CodigoTurno { get; set; }

		[XmlElement("QTD_PRODUCAO")]
		public int? QtdProducao { get; set; }

		[XmlElement("CD_PRODUTO")]
		public int? CodigoProduto { get; set; }

		[XmlElement("NRO_RECURSOS")]
		public int? NroRecursos { get; set; }

		[XmlElement("FLAG_CTO_OPERACAO", IsNullable = false)]
		public string FlagCtoOperacao { get; set; }

		[XmlElement("CD_OPERACAO_ANTERIOR")]
		public int? CodigoOperacaoAnterior { get; set; }

		[XmlElement("CD_FORNECEDOR_ANTERIOR")]
		public int? CodigoFornecedorAnterior { get; set; }

		[XmlElement("CD_PRODUTO_ANTERIOR")]
		public int? CodigoProdutoAnterior { get; set; }

		[XmlElement("DCR_OBSERVACAO")]
		public string Observacao { get; set; }

		[XmlElement("VLR_VOLUME_APONTADO")]
		public decimal? VlrVolumeApontado { get; set; }

		[XmlElement("TIP_BOLETIM")]
		public string TipBoletim { get; set; }

		[XmlElement("QTD_TORAS")]
		public decimal? QtdToras { get; set; }

		[XmlIgnore]
		public decimal? VlrProducao { get; set; }

		[XmlIgnore]
		private Turno _objTurno;
		[XmlIgnore]
		public Turno ObjTurno
		{
			set
			{
				_objTurno = value;

				// Assigning null stores null but leaves CodigoTurno at its previous value.
				if (_objTurno != null)
					CodigoTurno = _objTurno.Codigo;
			}
			get
			{
				return _objTurno;
			}
		}

		[XmlIgnore]
		private FrenteOperacao _objFrenteOperacao;
		public FrenteOperacao ObjFrenteOperacao
		{
			set
			{
				_objFrenteOperacao = value;

				// Assigning null leaves CodigoFrenteOperacao at its previous value.
				if (_objFrenteOperacao != null)
					CodigoFrenteOperacao = _objFrenteOperacao.Codigo;
			}
			get
			{
				return _objFrenteOperacao;
			}
		}

		[XmlIgnore]
		public OperacaoProgramada OperacaoProgramada { get; set; }

		[XmlIgnore]
		public Funcionario FuncionarioOperador { get; set; }

		[XmlIgnore]
		public ObservableCollection<BoletimParada> ListaBoletinsParada { get; set; }

		public BoletimColheita()
		{
			// Every new bulletin gets its own empty stop list, including one built by
			// XmlSerializer.
			ListaBoletinsParada = new ObservableCollection<BoletimParada>();
		}

		/// <summary>
		/// Unlike RefBoletimDispositivo, this value is never written to the XML.
		/// </summary>
		[XmlIgnore]
		public string AuxRefBoletimDispositivo { get; set; }
	}
}

/*
 * Holds one input-material entry for XML exchange, written as a CTL_IMPORT_INSUMO_COL element.
 * Assigning ObjMaterial copies that material's codes into the flat code properties. Those codes
 * are what reach the XML, while the object itself is skipped by the serializer.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System.Xml.Serialization;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	[XmlType("CTL_IMPORT_INSUMO_COL")]
	public class BoletimInsumo : BasePOCO
	{
		[XmlIgnore]
		private Material _objMaterial;

		[Codigo]
		[XmlElement("CD_BOLETIM_INSUMO_COL")]
		public int? CodigoBoletimInsumoCol { get; set; }

		[XmlIgnore]
		public int? CodigoBoletimColheita { get; set; }

		[XmlElement("CD_MATERIAL")]
		public int? CodigoMaterial { get; set; }

		/// <summary>
		/// This property has neither XmlElement nor XmlIgnore, so the serializer writes it under
		/// its own property name. It is filled from Material.CodigoParada when ObjMaterial is
		/// assigned.
		/// </summary>
		public int? CodigoParadaMaterial { get; set; }
		
		[XmlElement("QTD_UTILIZADA")]
		public decimal? QtdUtilizada { get; set; }

        [XmlElement("DCR_OBSERVACAO_INSUMO")]
        public string Observacao { get; set; }

		[XmlElement("CD_UNIDADE_INSUMO")]
		public int? CodigoUnidadeInsumo { get; set; }

		[XmlIgnore]
		public Material ObjMaterial
		{
			get
			{
				return _objMaterial;
			}
			set
			{
				_objMaterial = value;

                // Assigning null clears only the object reference; CodigoMaterial and
                // CodigoParadaMaterial keep their previous values.
                if (_objMaterial != null)
                {
                    CodigoMaterial = _objMaterial.CodigoMaterial;
                    CodigoParadaMaterial = _objMaterial.CodigoParada;
                }
            }
		}
	}
}

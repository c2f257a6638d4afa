/*
 * Holds a user account exchanged as a SEG_USUARIO XML element, with login data and two string
 * flags. IsLider and IsConfig turn FlagLider and FlagConfig into booleans and are marked
 * XmlIgnore, so only the raw flags are written to the XML.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO;
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System.Xml.Serialization;

namespace Dratevik.ApontamentoColheita.Core.Modelo.POCO
{
	[XmlType("SEG_USUARIO")]
    public class Usuario : BasePOCO
    {
		[Codigo]
		[XmlElement("CD_USUARIO")]
		public int Codigo { get; set; }

		[XmlElement("CD_FUNCIONARIO")]
		public int CodigoFuncionario { get; set; }

		[XmlElement("DCR_USUARIO")]
		public string Nome { get; set; }

		[XmlElement("DCR_LOGIN")]
		public string Login { get; set; }

		[XmlElement("DCR_SENHA")]
		public string Senha { get; set; }

		[XmlElement("DCR_EMAIL")]
        public string Lingua { get; set; }

        [XmlElement("FLAG_LIDER")]
        public string FlagLider { get; set; }

        [XmlIgnore]
        public bool IsLider
        {
            get
            {
                // True only for exactly "S". The comparison is ordinal and case-sensitive, so "s"
                // or "N" give false; IsConfig applies the same rule to FlagConfig.
                return FlagLider.Equals("S");
            }
        }

        [XmlElement("FLAG_CONFIG")]
        public string FlagConfig { get; set; }

        [XmlIgnore]
        public bool IsConfig
        {
            get
            {
                return FlagConfig.Equals("S");
            }
        }
    }
}

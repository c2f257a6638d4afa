/*
 * Abstract base of the outgoing requests. XmlInclude names the four concrete requests so
 * XmlSerializer can handle them through this base type. The constructor resolves
 * IArmazenamentoConfiguracao from the MvvmCross container, so that service must be registered
 * before any request is built.
 */
using System.Xml.Serialization;
using Dratevik.MobileFramework.Core.Modelo.ValueObjects;
using Dratevik.MobileFramework.Core.Util;
using MvvmCross.Platform;

namespace Dratevik.ApontamentoColheita.Core.Modelo.Xml.Request
{
	[XmlInclude(typeof(OrdemServicoRequest))]
	[XmlInclude(typeof(GerarBancoRequest))]
	[XmlInclude(typeof(UserDataRequest))]
	[XmlInclude(typeof(BoletimColheitaRequest))]

	public abstract class BaseRequest
	{
		# region Atributes

		/// <summary>
		/// Kept for subclasses; UserDataRequest reads ChaveRegistro from it.
		/// </summary>
		[XmlIgnore]
		protected Configuracao _configuracao;

		# endregion

		#region Properties
		[XmlElement]
		public string Action {get; set;}

		[XmlElement]
		public  string SerialNumber {get; set;}

		[XmlElement]
		public int CompanyCode {get; set;}

		[XmlElement]
		public int UserCode {get; set;}
		#endregion

		#region Construtor
		public BaseRequest()
		{
			IArmazenamentoConfiguracao armazenamentoConfiguracao = Mvx.Resolve<IArmazenamentoConfiguracao>();
			_configuracao = armazenamentoConfiguracao.GetConfiguracao();
			SerialNumber = _configuracao.IdDispositivo;
			// CodigoEmpresa is nullable, and .Value throws InvalidOperationException when it is
			// empty, so the stored configuration must hold a company code.
			CompanyCode = _configuracao.CodigoEmpresa.Value;
		}
		#endregion
	}
}

/*
 * Each public method builds a request object, turns it into XML, sends it in one Sync call and,
 * except for the upload, reads the reply back as the matching response type. EnviaRequisicao does
 * the serializing and sending, and Sincroniza adds the deserializing on top of it, so every call
 * takes the same path.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Dratevik.ApontamentoColheita.Core.Modelo.POCO;
using Dratevik.ApontamentoColheita.Core.Modelo.ValueObjects;
using Dratevik.ApontamentoColheita.Core.Modelo.Xml.Request;
using Dratevik.ApontamentoColheita.Core.Modelo.Xml.Response;
using Dratevik.ApontamentoColheita.Core.Service;
using Dratevik.MobileFramework.Droid.Service;

namespace Dratevik.ApontamentoColheita.Droid.Service
{
    /// <summary>
    /// Trades the core's XML requests and responses with the hub through WS_DratevikHub.Sync. A hub that cannot be
    /// reached throws WebException; a refusal comes back as a SOAP fault whose message carries the hub's text.
    /// </summary>
    public class HubAndroidService : BaseHubAndroidService, IHubService
    {
        public IList<OrdemServico> ListaOrdensServicoParaSelecao()
        {
            var resposta = Sincroniza<OrdemServicoResponse>(new OrdemServicoRequest());

            // A reply with no OrdensDeServico element deserializes to null here, so callers get an
            // empty list instead of null.
            return resposta.OrdensDeServico ?? new List<OrdemServico>();
        }

        public IList<Usuario> GetUsuarios()
        {
            // Unlike the order list, Usuarios is passed on as deserialized, with no empty-list
            // substitute.
            return Sincroniza<UserDataResponse>(new UserDataRequest()).Usuarios;
        }

        public string BaixaBancoDeDados(IList<OrdemServico> ordensServico)
        {
            var resposta = Sincroniza<GerarBancoResponse>(new GerarBancoRequest { OrdensServico = ordensServico });

            return resposta.BancoSqliteEmString;
        }

        public void UploadBoletimColheita(IList<BoletimColheita> listaBoletim)
        {
            // The boletins are copied into a new List for the request, and the text the hub sends
            // back is not read.
            var requisicao = new BoletimColheitaRequest { Boletins = new List<BoletimColheita>(listaBoletim) };

            EnviaRequisicao(requisicao);
        }

        private T Sincroniza<T>(BaseRequest requisicao)
        {
            var xmlResposta = EnviaRequisicao(requisicao);
            // T has to match the root element of the reply, or Deserialize throws
            // InvalidOperationException.
            var serializador = new XmlSerializer(typeof(T));

            using (var leitor = new StringReader(xmlResposta))
            {
                return (T)serializador.Deserialize(leitor);
            }
        }

        private string EnviaRequisicao(BaseRequest requisicao)
        {
            // The web service is set up lazily, on the first request that finds _webService null.
            if (_webService == null) InicializaWebService();

            var xmlRequisicao = new StringWriter();
            // OmitXmlDeclaration keeps the leading xml declaration out of the string sent to the
            // hub.
            using (var escritor = XmlWriter.Create(xmlRequisicao, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // The serializer is built for the request's runtime type, so the derived request's
                // own root element and fields are written, not just those of BaseRequest.
                new XmlSerializer(requisicao.GetType()).Serialize(escritor, requisicao);
            }

            // The using block has already disposed the writer, which flushes it, so ToString
            // returns the complete XML.
            return _webService.Sync(xmlRequisicao.ToString());
        }
    }
}

// Stand-in for System.Web.Services.Protocols.SoapHttpClientProtocol (.NET Framework, not in .NET 10): the base of a
// generated proxy. Invoke posts a SOAP 1.1 document/literal wrapped envelope with HttpClient (SOAPAction from the
// method's SoapDocumentMethodAttribute), the parameters written and the answer read by XmlSerializer from the
// proxy method's signature. Failures come out as on the Framework: no answer -> WebException, HTTP error without
// a fault -> WebException, SOAP fault -> SoapException, an answer that is not XML -> InvalidOperationException.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace System.Web.Services.Protocols
{
    public class SoapHttpClientProtocol
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly HttpClient _cliente = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private static readonly ConcurrentDictionary<MethodInfo, XmlSerializer[]> _serializadores = new ConcurrentDictionary<MethodInfo, XmlSerializer[]>();

        public string Url { get; set; }

        /// <summary>Milliseconds; 100 s as on the Framework.</summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>
        /// The wrapped request (parameters by name) and response ({method}Result) of a proxy method; one FromMappings
        /// call each, since one call with both mappings collides when they have the same member types.
        /// </summary>
        private static XmlSerializer[] Serializadores(MethodInfo metodo, SoapDocumentMethodAttribute soap, string ns)
        {
            var importador = new XmlReflectionImporter();
            var entrada = metodo.GetParameters()
                .Select(p => new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType, XmlAttributes = new XmlAttributes(p) })
                .ToArray();
            var saida = metodo.ReturnType == typeof(void) ? new XmlReflectionMember[0] : new[]
            {
                new XmlReflectionMember { MemberName = metodo.Name + "Result", MemberType = metodo.ReturnType, XmlAttributes = new XmlAttributes(metodo.ReturnParameter) }
            };
            return new[]
            {
                XmlSerializer.FromMappings(new XmlMapping[] { importador.ImportMembersMapping(metodo.Name, soap.RequestNamespace ?? ns, entrada, true) })[0],
                XmlSerializer.FromMappings(new XmlMapping[] { importador.ImportMembersMapping(metodo.Name + "Response", soap.ResponseNamespace ?? ns, saida, true) })[0]
            };
        }

        /// <summary>
        /// No SOAP headers, credentials, proxy or cookies are sent, unlike the Framework class,
        /// which offers these through its properties.
        /// </summary>
        protected object[] Invoke(string methodName, object[] parameters)
        {
            MethodInfo metodo = GetType().GetMethod(methodName);
            var soap = metodo.GetCustomAttribute<SoapDocumentMethodAttribute>();
            string ns = GetType().GetCustomAttribute<WebServiceBindingAttribute>()?.Namespace ?? "http://tempuri.org/";
            XmlSerializer[] serializadores = _serializadores.GetOrAdd(metodo, m => Serializadores(m, soap, ns));

            var envelope = new MemoryStream();
            using (var escritor = XmlWriter.Create(envelope, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                escritor.WriteStartElement("soap", "Envelope", SoapNs);
                escritor.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                escritor.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                escritor.WriteStartElement("Body", SoapNs);
                serializadores[0].Serialize(escritor, parameters);
                escritor.WriteEndElement();
                escritor.WriteEndElement();
            }

            var requisicao = new HttpRequestMessage(HttpMethod.Post, Url) { Content = new ByteArrayContent(envelope.ToArray()) };
            requisicao.Content.Headers.TryAddWithoutValidation("Content-Type", "text/xml; charset=utf-8");
            requisicao.Headers.TryAddWithoutValidation("SOAPAction", "\"" + (soap.Action ?? ns.TrimEnd('/') + "/" + methodName) + "\"");

            HttpResponseMessage resposta;
            byte[] corpo;
            using (var cancelamento = new CancellationTokenSource(Timeout))
            {
                try
                {
                    resposta = _cliente.Send(requisicao, cancelamento.Token);
                    corpo = resposta.Content.ReadAsByteArrayAsync(cancelamento.Token).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException ex)
                {
                    throw new WebException("The operation has timed out", ex, WebExceptionStatus.Timeout, null);
                }
                catch (HttpRequestException ex) when (ex.InnerException is SocketException socket && socket.SocketErrorCode == SocketError.HostNotFound)
                {
                    throw new WebException("Error: NameResolutionFailure", ex, WebExceptionStatus.NameResolutionFailure, null);
                }
                catch (HttpRequestException ex)
                {
                    throw new WebException("Unable to connect to the remote server", ex, WebExceptionStatus.ConnectFailure, null);
                }
            }

            string tipo = resposta.Content.Headers.ContentType?.MediaType ?? string.Empty;
            bool isXml = tipo.Contains("xml");
            if (!resposta.IsSuccessStatusCode && !(isXml && resposta.StatusCode == HttpStatusCode.InternalServerError))
            {
                // Response is null on this WebException, unlike the Framework, whose protocol
                // error exposes the HTTP response through WebException.Response.
                throw new WebException($"The request failed with HTTP status {(int)resposta.StatusCode}: {resposta.ReasonPhrase}.", null, WebExceptionStatus.ProtocolError, null);
            }
            if (!isXml)
            {
                throw new InvalidOperationException($"Not supported Content-Type in the response: '{tipo}'");
            }

            using (var leitor = XmlReader.Create(new MemoryStream(corpo), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                leitor.MoveToContent();
                leitor.ReadStartElement("Envelope", SoapNs);
                while (!leitor.IsStartElement("Body", SoapNs))
                {
                    leitor.Skip();
                }
                leitor.ReadStartElement("Body", SoapNs);
                if (leitor.IsStartElement("Fault", SoapNs))
                {
                    var falha = new XmlDocument();
                    falha.Load(leitor.ReadSubtree());
                    // This SoapException carries only the faultstring, with no Code, Actor or
                    // Detail, which the Framework's SoapException fills from the fault.
                    throw new SoapException(falha.DocumentElement["faultstring"]?.InnerText);
                }
                // Only the {method}Result member is read, so out and ref parameters come back
                // empty, unlike the Framework, whose Invoke returns the result followed by those
                // values.
                return (object[])serializadores[1].Deserialize(leitor);
            }
        }
    }
}

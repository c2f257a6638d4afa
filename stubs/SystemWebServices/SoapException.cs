// Stand-in for System.Web.Services.Protocols.SoapException: what SoapHttpClientProtocol.Invoke throws when the
// server answers with a SOAP fault; Message is the fault's faultstring, Code its faultcode.
using System;
using System.Xml;

namespace System.Web.Services.Protocols
{
    public class SoapException : SystemException
    {
        public SoapException(string message, XmlQualifiedName code) : base(message)
        {
            Code = code;
        }

        public XmlQualifiedName Code { get; }
    }
}

// Stand-in for System.Web.Services.Protocols.SoapException: what SoapHttpClientProtocol.Invoke throws when the
// server answers with a SOAP fault; Message is the fault's faultstring.
using System;

namespace System.Web.Services.Protocols
{
    public class SoapException : SystemException
    {
        public SoapException(string message) : base(message)
        {
        }
    }
}

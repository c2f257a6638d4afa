// Stand-in for System.Web.Services (the .NET Framework's ASMX client, not in .NET 10): the attributes and
// enums that a generated SOAP proxy carries on its class and methods, read by SoapHttpClientProtocol.Invoke.
using System;

namespace System.Web.Services
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class WebServiceBindingAttribute : Attribute
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
    }
}

namespace System.Web.Services.Description
{
    public enum SoapBindingUse { Literal }
}

namespace System.Web.Services.Protocols
{
    public enum SoapParameterStyle { Wrapped }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SoapDocumentMethodAttribute : Attribute
    {
        public SoapDocumentMethodAttribute(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
        public string RequestNamespace { get; set; }
        public string ResponseNamespace { get; set; }
        public System.Web.Services.Description.SoapBindingUse Use { get; set; }
        public SoapParameterStyle ParameterStyle { get; set; }
    }
}

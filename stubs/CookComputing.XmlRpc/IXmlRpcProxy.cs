// Stands in for the XML-RPC client library's proxy interface: the endpoint and the HTTP proxy of a generated proxy.
using System.Net;

namespace CookComputing.XmlRpc
{
    public interface IXmlRpcProxy
    {
        string Url { get; set; }
        IWebProxy Proxy { get; set; }
    }
}

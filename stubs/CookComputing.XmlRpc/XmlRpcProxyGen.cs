// Stands in for the XML-RPC client library's proxy generator: makes an object of an interface whose calls go out as XML-RPC.
namespace CookComputing.XmlRpc
{
    public static class XmlRpcProxyGen
    {
        public static T Create<T>()
        {
            return (T)new XmlRpcClientProxy(typeof(T)).GetTransparentProxy();
        }
    }
}

// Stands in for the XML-RPC client library's struct type: an XML-RPC <struct>, member name -> value.
using System.Collections;

namespace CookComputing.XmlRpc
{
    public class XmlRpcStruct : Hashtable
    {
    }
}

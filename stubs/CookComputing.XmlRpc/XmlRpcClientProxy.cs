// Stands in for the XML-RPC client library's generated proxy: each interface method goes out as an XML-RPC call
// (name from its XmlRpcMethodAttribute) over HTTP POST to Url; the reply is mapped to the method's return type.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    internal class XmlRpcClientProxy : RealProxy
    {
        private string m_Url;
        private IWebProxy m_Proxy;

        public XmlRpcClientProxy(Type type) : base(type)
        {
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)call.MethodBase;
            try
            {
                object ret = null;
                switch (method.Name)
                {
                    case "get_Url": ret = m_Url; break;
                    case "set_Url": m_Url = (string)call.Args[0]; break;
                    case "get_Proxy": ret = m_Proxy; break;
                    case "set_Proxy": m_Proxy = (IWebProxy)call.Args[0]; break;
                    default:
                        XmlRpcMethodAttribute attr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
                        ret = XmlRpcSerializer.ToType(Send(attr != null ? attr.Method : method.Name, call.Args), method.ReturnType);
                        break;
                }
                return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private object Send(string methodName, object[] args)
        {
            if (m_Url == null)
                throw new InvalidOperationException("XML-RPC proxy has no Url");
            byte[] body = Encoding.UTF8.GetBytes(XmlRpcSerializer.WriteCall(methodName, args));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_Url);
            // The stub sets only the method, the content type and the proxy; the library's
            // protocol object also applies its own request settings, among them a timeout and a
            // user agent.
            request.Method = "POST";
            request.ContentType = "text/xml";
            if (m_Proxy != null)
                request.Proxy = m_Proxy;
            using (Stream s = request.GetRequestStream())
                s.Write(body, 0, body.Length);
            XmlDocument reply = new XmlDocument();
            using (WebResponse response = request.GetResponse())
            using (Stream s = response.GetResponseStream())
                reply.Load(s);
            return XmlRpcSerializer.ReadResponse(reply);
        }
    }
}

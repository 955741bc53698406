// Stands in for the web portal's XML-RPC services (POST /services/xmlrpc): sessions, users, activity nodes and their
// files, mail; every call but system.connect must carry the HMAC of "timestamp;domain;nonce;method" made with the key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CookComputing.XmlRpc;

namespace Portal
{
    public partial class Portal
    {
        private readonly Dictionary<string, string> m_Sessions = new Dictionary<string, string>();

        private string Call(string request)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(request);
            string method;
            object[] args = XmlRpcSerializer.ReadCall(doc, out method);
            try
            {
                return XmlRpcSerializer.WriteResponse(Invoke(method, args));
            }
            catch (XmlRpcFaultException f)
            {
                return XmlRpcSerializer.WriteFault(f.FaultCode, f.FaultString);
            }
        }

        private object Invoke(string method, object[] args)
        {
            if (method == "system.connect")
                return Session("0");
            string hash = Hmac(args[2] + ";" + args[1] + ";" + args[3] + ";" + method);
            if ((string)args[1] != m_Domain || (string)args[0] != hash)
                throw new XmlRpcFaultException(401, "Invalid API key or hash");
            string uid;
            if (!m_Sessions.TryGetValue((string)args[4], out uid))
                uid = "0";
            switch (method)
            {
                case "user.login":
                    XElement user = Site("user").FirstOrDefault(u => (string)u.Attribute("name") == (string)args[5] && (string)u.Attribute("pass") == (string)args[6]);
                    if (user == null)
                        throw new XmlRpcFaultException(401, "Wrong username or password.");
                    m_Sessions.Remove((string)args[4]);
                    return Session((string)user.Attribute("uid"));
                case "user.save":
                    XmlRpcStruct account = (XmlRpcStruct)args[5];
                    if (new[] { "name", "pass", "mail" }.Any(k => string.IsNullOrEmpty(account[k] as string)))
                        throw new XmlRpcFaultException(406, "User name, password and e-mail are required.");
                    if (Site("user").Any(u => (string)u.Attribute("name") == (string)account["name"]))
                        throw new XmlRpcFaultException(406, "The name " + account["name"] + " is already taken.");
                    string newUid = NextId("user", "uid");
                    m_Site.Root.Element("users").Add(new XElement("user", new XAttribute("uid", newUid), new XAttribute("name", account["name"]),
                        new XAttribute("pass", account["pass"]), new XAttribute("mail", account["mail"]), new XAttribute("fullname", account["profile_fullname"] ?? ""),
                        new XAttribute("institution", account["profile_instituition"] ?? ""), new XAttribute("country", account["profile_country"] ?? ""),
                        new XAttribute("roles", account["user_roles"] ?? "")));
                    Save();
                    return newUid;
                case "node_resource.retrieve":
                    XElement node = Find("node", "nid", args[5]);
                    XmlRpcStruct files = new XmlRpcStruct();
                    foreach (XElement f in node.Elements("file"))
                        files[(string)f.Attribute("fid")] = Struct(f);
                    XmlRpcStruct image = new XmlRpcStruct();
                    image["filepath"] = (string)node.Attribute("image");
                    XmlRpcStruct result = Struct(node);
                    result["field_activityimage"] = new object[] { image };
                    result["files"] = files;
                    return result;
            }
            if (uid == "0")
                throw new XmlRpcFaultException(401, "Access denied for user anonymous");
            switch (method)
            {
                case "file.save":
                    XmlRpcStruct file = (XmlRpcStruct)args[5];
                    string full = Path.GetFullPath(Path.Combine(m_Data, (string)file["filepath"]));
                    if (!full.StartsWith(m_Data + Path.DirectorySeparatorChar))
                        throw new XmlRpcFaultException(406, "The file path lies outside the files folder.");
                    Directory.CreateDirectory(Path.GetDirectoryName(full));
                    File.WriteAllBytes(full, Convert.FromBase64String((string)file["file"]));
                    string fid = NextId("file", "fid");
                    m_Site.Root.Element("uploads").Add(new XElement("file", new XAttribute("fid", fid), new XAttribute("uid", uid),
                        new XAttribute("filename", Path.GetFileName(full)), new XAttribute("filepath", file["filepath"]),
                        new XAttribute("filesize", new FileInfo(full).Length), new XAttribute("timestamp", file["timestamp"] ?? "")));
                    Save();
                    return fid;
                case "file.get":
                    return Struct(Find("file", "fid", args[5]));
                case "node.saveUploads":
                    XElement target = Find("node", "nid", args[5]);
                    List<XElement> linked = new List<XElement>();
                    foreach (XmlRpcStruct entry in ((XmlRpcStruct)args[6]).Values.OfType<XmlRpcStruct>())
                    {
                        XElement stored = Find("file", "fid", entry["fid"]);
                        stored.Remove();
                        stored.SetAttributeValue("description", entry["description"]);
                        linked.Add(stored);
                    }
                    target.Elements("file").Remove();
                    target.Add(linked);
                    Save();
                    return true;
                case "system.mail":
                    XmlRpcStruct headers = (XmlRpcStruct)args[10];
                    string mail = "Mail-Key: " + args[5] + "\r\nFrom: " + args[6] + "\r\nTo: " + args[9] + "\r\nSubject: " + args[7] + "\r\n"
                        + string.Concat(headers.Keys.Cast<object>().Select(k => k + ": " + headers[k] + "\r\n")) + "\r\n" + args[8] + "\r\n";
                    Directory.CreateDirectory(Path.Combine(m_Data, "mail"));
                    File.WriteAllText(Path.Combine(m_Data, "mail", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt"), mail);
                    return true;
            }
            throw new XmlRpcFaultException(-32601, "Method " + method + " is not served.");
        }

        /// <summary>A new session for the user (uid 0: anonymous): { sessid, user { uid, name, mail } }.</summary>
        private XmlRpcStruct Session(string uid)
        {
            string sessid = Guid.NewGuid().ToString("N");
            m_Sessions[sessid] = uid;
            XElement stored = Site("user").FirstOrDefault(u => (string)u.Attribute("uid") == uid);
            XmlRpcStruct user = new XmlRpcStruct();
            user["uid"] = uid;
            user["name"] = stored != null ? (string)stored.Attribute("name") : "";
            user["mail"] = stored != null ? (string)stored.Attribute("mail") : "";
            XmlRpcStruct session = new XmlRpcStruct();
            session["sessid"] = sessid;
            session["user"] = user;
            return session;
        }

        private XElement Find(string kind, string key, object id)
        {
            XElement found = Site(kind).FirstOrDefault(e => (string)e.Attribute(key) == Convert.ToString(id));
            if (found == null)
                throw new XmlRpcFaultException(404, kind + " " + id + " not found.");
            return found;
        }

        private string NextId(string kind, string key)
        {
            return (Site(kind).Select(e => (int)e.Attribute(key)).DefaultIfEmpty(0).Max() + 1).ToString();
        }

        private static XmlRpcStruct Struct(XElement e)
        {
            XmlRpcStruct s = new XmlRpcStruct();
            foreach (XAttribute attribute in e.Attributes())
                s[attribute.Name.LocalName] = attribute.Value;
            return s;
        }

        private string Hmac(string message)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(m_Key)))
                return string.Concat(hmac.ComputeHash(Encoding.ASCII.GetBytes(message)).Select(b => b.ToString("x2")));
        }

        private void Save()
        {
            m_Site.Save(Path.Combine(m_Data, "site.xml"));
        }
    }
}

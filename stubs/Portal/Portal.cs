// Stands in for the web portal ShareLINK talks to: serves the category, activity, pack and user-detail XML pages and
// the images and files of its data folder (site.xml holds users, categories, activity nodes with their files, packs).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Portal
{
    public partial class Portal
    {
        private readonly string m_Data, m_Domain, m_Key;
        private readonly XDocument m_Site;
        private HttpListener m_Listener;

        public Portal(string dataFolder, string domain, string key)
        {
            m_Data = Path.GetFullPath(dataFolder);
            m_Domain = domain;
            m_Key = key;
            m_Site = XDocument.Load(Path.Combine(m_Data, "site.xml"));
        }

        public void Start(int port)
        {
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_Listener.Start();
            new Thread(() => { while (m_Listener.IsListening) Handle(m_Listener.GetContext()); }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        private void Handle(HttpListenerContext ctx)
        {
            string[] path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/').Split(new[] { '/' }, 2);
            string arg = path.Length > 1 ? path[1] : "";
            string site = "http://" + ctx.Request.Url.Authority + "/";
            try
            {
                if (ctx.Request.HttpMethod == "POST" && path[0] == "services" && arg == "xmlrpc")
                    Reply(ctx, "text/xml", Encoding.UTF8.GetBytes(Call(new StreamReader(ctx.Request.InputStream).ReadToEnd())));
                else if (path[0] == "categories.xml")
                    Reply(ctx, new XElement("Categories", Site("category").Select(c => new XElement("Category",
                        Value("Name", c, "name"), Value("Image", site + (string)c.Attribute("image")), Value("weburl", c, "slug"), Value("description", c, "description")))));
                else if (path[0] == "activities.xml")
                    Reply(ctx, new XElement("nodes", Site("node").Where(n => (string)n.Attribute("category") == arg).Select(n => new XElement("node",
                        Value("Title", n, "title"), Value("Body", n, "body"), Value("Nid", n, "nid"),
                        Value("FileUploads", string.Join(",", n.Elements("file").Select(f => (string)f.Attribute("filename")))),
                        Value("Term", (string)Site("category").First(c => (string)c.Attribute("slug") == arg).Attribute("name")),
                        Value("Value", n, "rating"), Value("AttachedImages", site + (string)n.Attribute("image")), Value("Recfolder", n, "recfolder"),
                        Value("Starting_Value", n, "start"), Value("Ending_Number", n, "end"), Value("NumberofFiles", n, "count")))));
                else if (path[0] == "ap4files.xml")
                    Reply(ctx, new XElement("nodes", Site("pack").Where(p => (string)p.Attribute("category") == arg).Select(p => new XElement("Categories",
                        Value("Category", p, "name"), Value("FileLocation", site + (string)p.Attribute("filepath")), Value("FileName", Path.GetFileName((string)p.Attribute("filepath")))))));
                else if (path[0] == "getuserdetails.xml")
                    Reply(ctx, new XElement("nodes", Site("user").Where(u => (string)u.Attribute("uid") == arg).Select(u => new XElement("node",
                        Value("FullName", u, "fullname"), Value("Instituition", u, "institution"), Value("Country", u, "country")))));
                else
                {
                    string file = Path.GetFullPath(Path.Combine(m_Data, string.Join("/", path)));
                    if (!file.StartsWith(m_Data + Path.DirectorySeparatorChar) || file == Path.Combine(m_Data, "site.xml") || !File.Exists(file))
                        throw new FileNotFoundException();
                    Reply(ctx, "application/octet-stream", File.ReadAllBytes(file));
                }
            }
            catch (Exception ex)
            {
                ctx.Response.StatusCode = ex is FileNotFoundException ? 404 : 500;
                Reply(ctx, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        private System.Collections.Generic.IEnumerable<XElement> Site(string kind)
        {
            return m_Site.Root.Descendants(kind);
        }

        /// <summary>An element of an XML page; its value URL-encoded as every page value is.</summary>
        private static XElement Value(string name, string value)
        {
            return new XElement(name, Uri.EscapeDataString(value ?? ""));
        }

        private static XElement Value(string name, XElement from, string attribute)
        {
            return Value(name, (string)from.Attribute(attribute));
        }

        private static void Reply(HttpListenerContext ctx, XElement page)
        {
            Reply(ctx, "text/xml", Encoding.UTF8.GetBytes(new XDeclaration("1.0", "utf-8", null) + page.ToString()));
        }

        private static void Reply(HttpListenerContext ctx, string type, byte[] body)
        {
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}

// Stands in for the XML-RPC client library's serializer: writes calls and replies and reads them back
// (string, int, boolean, double, dateTime, base64, struct, array). Null goes out as an empty string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    internal static class XmlRpcSerializer
    {
        public static string WriteCall(string methodName, object[] args)
        {
            return Write(w =>
            {
                w.WriteStartElement("methodCall");
                w.WriteElementString("methodName", methodName);
                w.WriteStartElement("params");
                foreach (object arg in args)
                {
                    w.WriteStartElement("param");
                    WriteValue(w, arg);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        public static string WriteResponse(object value)
        {
            return Write(w =>
            {
                w.WriteStartElement("methodResponse");
                w.WriteStartElement("params");
                w.WriteStartElement("param");
                WriteValue(w, value);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        public static string WriteFault(int code, string message)
        {
            XmlRpcStruct fault = new XmlRpcStruct();
            fault["faultCode"] = code;
            fault["faultString"] = message;
            return Write(w =>
            {
                w.WriteStartElement("methodResponse");
                w.WriteStartElement("fault");
                WriteValue(w, fault);
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        private static string Write(Action<XmlWriter> body)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings { OmitXmlDeclaration = true }))
                body(w);
            return sb.ToString();
        }

        private static void WriteValue(XmlWriter w, object value)
        {
            w.WriteStartElement("value");
            // The library throws when an argument is null; this stub does not reject null here.
            if (value == null || value is string)
                w.WriteElementString("string", (string)value ?? "");
            else if (value is int)
                w.WriteElementString("i4", ((int)value).ToString(CultureInfo.InvariantCulture));
            else if (value is bool)
                w.WriteElementString("boolean", (bool)value ? "1" : "0");
            else if (value is double)
                w.WriteElementString("double", ((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is DateTime)
                w.WriteElementString("dateTime.iso8601", ((DateTime)value).ToString("yyyyMMdd'T'HH':'mm':'ss", CultureInfo.InvariantCulture));
            else if (value is byte[])
                w.WriteElementString("base64", Convert.ToBase64String((byte[])value));
            else if (value is IDictionary)
            {
                w.WriteStartElement("struct");
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    w.WriteStartElement("member");
                    w.WriteElementString("name", e.Key.ToString());
                    WriteValue(w, e.Value);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            else if (value is IEnumerable)
            {
                w.WriteStartElement("array");
                w.WriteStartElement("data");
                foreach (object item in (IEnumerable)value)
                    WriteValue(w, item);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            else
                throw new ArgumentException("XML-RPC cannot send a value of type " + value.GetType());
            w.WriteEndElement();
        }

        public static object[] ReadCall(XmlDocument doc, out string methodName)
        {
            methodName = doc.SelectSingleNode("/methodCall/methodName").InnerText.Trim();
            List<object> args = new List<object>();
            foreach (XmlElement v in doc.SelectNodes("/methodCall/params/param/value"))
                args.Add(ReadValue(v));
            return args.ToArray();
        }

        public static object ReadResponse(XmlDocument doc)
        {
            XmlElement fault = (XmlElement)doc.SelectSingleNode("/methodResponse/fault/value");
            if (fault != null)
            {
                XmlRpcStruct f = (XmlRpcStruct)ReadValue(fault);
                throw new XmlRpcFaultException(Convert.ToInt32(f["faultCode"]), Convert.ToString(f["faultString"]));
            }
            XmlElement v = (XmlElement)doc.SelectSingleNode("/methodResponse/params/param/value");
            if (v == null)
                throw new XmlException("XML-RPC reply holds neither params nor fault");
            return ReadValue(v);
        }

        private static object ReadValue(XmlElement value)
        {
            XmlElement typed = null;
            foreach (XmlNode n in value.ChildNodes)
                if (n is XmlElement)
                    typed = (XmlElement)n;
            if (typed == null)
                return value.InnerText;
            string text = typed.InnerText;
            switch (typed.Name)
            {
                case "string": return text;
                case "i4":
                case "int": return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "boolean": return text.Trim() == "1";
                case "double": return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "dateTime.iso8601": return DateTime.ParseExact(text.Trim(), "yyyyMMdd'T'HH':'mm':'ss", CultureInfo.InvariantCulture);
                case "base64": return Convert.FromBase64String(text.Trim());
                case "struct":
                    XmlRpcStruct s = new XmlRpcStruct();
                    foreach (XmlElement m in typed.SelectNodes("member"))
                        s[m.SelectSingleNode("name").InnerText] = ReadValue((XmlElement)m.SelectSingleNode("value"));
                    return s;
                case "array":
                    List<object> items = new List<object>();
                    foreach (XmlElement v in typed.SelectNodes("data/value"))
                        items.Add(ReadValue(v));
                    return items.ToArray();
                default:
                    throw new XmlException("Unknown XML-RPC type " + typed.Name);
            }
        }

        /// <summary>Maps a value read from a reply to the type a method declares: a struct to the type's public fields, arrays item by item.</summary>
        public static object ToType(object value, Type type)
        {
            if (type == typeof(void))
                return null;
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsArray && value is object[])
            {
                object[] items = (object[])value;
                Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    a.SetValue(ToType(items[i], type.GetElementType()), i);
                return a;
            }
            if (value is XmlRpcStruct && !type.IsPrimitive && type != typeof(string))
            {
                object o = Activator.CreateInstance(type);
                // This stub fills only public fields and skips any the reply lacks, leaving them
                // at their defaults; the library also maps public properties and by default treats
                // a struct member missing from the reply as a mapping error.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (((XmlRpcStruct)value).ContainsKey(f.Name))
                        f.SetValue(o, ToType(((XmlRpcStruct)value)[f.Name], f.FieldType));
                return o;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new InvalidCastException("XML-RPC reply of type " + value.GetType() + " does not map to " + type);
        }
    }
}

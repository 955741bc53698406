using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The CLR namespaces mapped to each xml namespace (XmlnsDefinition attributes); definitions
	/// whose arguments are not literals wait in UnresolvedNamespaces.
	/// </summary>
	public class XmlNamespaces {
		Dictionary<string, List<NamespaceInfo>> _Namespaces = new Dictionary<string, List<NamespaceInfo>>();
		List<NamespaceInfoUnresolved> _UnresolvedNamespaces = new List<NamespaceInfoUnresolved>();

		public void Add(string xmlNamespace, string namespaceName, string assemblyName) {
			List<NamespaceInfo> list;
			if (!_Namespaces.TryGetValue(xmlNamespace, out list))
				_Namespaces[xmlNamespace] = list = new List<NamespaceInfo>();
			list.Add(new NamespaceInfo(namespaceName, assemblyName));
		}
		public void Add(XmlNamespaces namespaces) {
			if (namespaces == null)
				return;
			foreach (KeyValuePair<string, List<NamespaceInfo>> entry in namespaces._Namespaces)
				foreach (NamespaceInfo info in entry.Value)
					Add(entry.Key, info.NamespaceName, info.AssemblyName);
		}
		public void AddUnresolved(IExpression xmlNamespace, IExpression namespaceName, IExpression assemblyName) {
			_UnresolvedNamespaces.Add(new NamespaceInfoUnresolved(xmlNamespace, namespaceName, assemblyName));
		}
		/// <summary>
		/// The namespaces mapped to the xml namespace, or null when none is.
		/// </summary>
		public IList<NamespaceInfo> this[string xmlNamespace] {
			get {
				List<NamespaceInfo> list;
				return xmlNamespace != null && _Namespaces.TryGetValue(xmlNamespace, out list) ? list : null;
			}
		}
		public ICollection<string> XmlNamespaceNames {
			get { return _Namespaces.Keys; }
		}
		public List<NamespaceInfoUnresolved> UnresolvedNamespaces {
			get { return _UnresolvedNamespaces; }
		}
	}
}

/*
 * Holds the three arguments of an XmlnsDefinition as plain objects, set once in the constructor
 * and only read afterwards; nothing here resolves or checks them, so any of them may be null.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An XmlnsDefinition whose arguments are expressions still to be resolved.
	/// </summary>
	public class NamespaceInfoUnresolved {
		object _XmlNamespace;
		object _NamespaceName;
		object _AssemblyName;

		public NamespaceInfoUnresolved(object xmlNamespace, object namespaceName, object assemblyName) {
			_XmlNamespace = xmlNamespace;
			_NamespaceName = namespaceName;
			_AssemblyName = assemblyName;
		}
		public object XmlNamespace {
			get { return _XmlNamespace; }
		}
		public object NamespaceName {
			get { return _NamespaceName; }
		}
		public object AssemblyName {
			get { return _AssemblyName; }
		}
	}
}

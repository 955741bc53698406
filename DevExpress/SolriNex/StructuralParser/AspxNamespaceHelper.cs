/*
 * Finds the namespaces a prefixed server-control tag such as "uc:Grid" comes from: it climbs to
 * the root of the element's tree and reads the Register directives among the root's direct
 * children, keeping each whose TagPrefix matches the prefix, case ignored.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The namespaces a server control's tag prefix maps to: the Register directives of its page
	/// ("&lt;%@ Register TagPrefix="uc" Namespace="Ns" Assembly="Asm" %&gt;").
	/// </summary>
	public static class AspxNamespaceHelper {
		public static IEnumerable<NamespaceInfo> GetNamespacesForElement(IElement element) {
			List<NamespaceInfo> result = new List<NamespaceInfo>();
			string name = element == null ? null : element.Name;
			// A null element or a name with no colon has no prefix, so the result is empty.
			if (name == null || name.IndexOf(':') < 0)
				return result;
			string prefix = name.Substring(0, name.IndexOf(':'));
			IElement root = element;
			while (root.Parent != null)
				root = root.Parent;
			foreach (IElement child in root.Children) {
				if (child == null || child.ElementType != LanguageElementType.RegisterDirective)
					continue;
				string tagPrefix = null, ns = null, assembly = null;
				foreach (IElement attributeNode in child.Children) {
					HtmlAttribute attribute = attributeNode as HtmlAttribute;
					if (attribute == null)
						continue;
					// Attribute names compare case-insensitively, and a repeated attribute keeps
					// its last value.
					if (String.Compare(attribute.Name, "TagPrefix", true) == 0)
						tagPrefix = attribute.Value;
					else if (String.Compare(attribute.Name, "Namespace", true) == 0)
						ns = attribute.Value;
					else if (String.Compare(attribute.Name, "Assembly", true) == 0)
						assembly = attribute.Value;
				}
				// A directive without a Namespace attribute is skipped; its Assembly may still be
				// null.
				if (ns != null && String.Compare(tagPrefix, prefix, true) == 0)
					result.Add(new NamespaceInfo(ns, assembly));
			}
			return result;
		}
	}
}

/*
 * Collects the CLR namespaces a markup element's prefix maps to by building the matching xmlns
 * attribute name and scanning the attributes among the children of the element and of each of its
 * parents. Matches are returned nearest scope first, with no duplicates removed.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The CLR namespaces a markup element's prefix maps to: an xmlns attribute of the form
	/// "clr-namespace:Ns;assembly=Asm" on the element or one of its parents.
	/// </summary>
	public static class XamlNamespaceHelper {
		const string STR_ClrNamespace = "clr-namespace:";
		const string STR_Assembly = "assembly=";

		public static IEnumerable<NamespaceInfo> GetNamespacesForElement(IElement element) {
			List<NamespaceInfo> result = new List<NamespaceInfo>();
			string name = element == null ? null : element.Name;
			if (name == null)
				return result;
			int index = name.IndexOf(':');
			// For "local:Button" the prefix is "local", so attributes named "xmlns:local" are
			// sought; an unprefixed name looks for the default "xmlns".
			string prefix = index < 0 ? "xmlns" : "xmlns:" + name.Substring(0, index);
			for (IElement scope = element; scope != null; scope = scope.Parent) {
				foreach (IElement child in scope.Children) {
					HtmlAttribute attribute = child as HtmlAttribute;
					if (attribute == null || attribute.Name != prefix || attribute.Value == null || !attribute.Value.StartsWith(STR_ClrNamespace))
						continue;
					// "clr-namespace:Ns;assembly=Asm" splits into "Ns" and "assembly=Asm"; only
					// the second part is checked for an assembly, and without it the assembly
					// stays null.
					string[] parts = attribute.Value.Substring(STR_ClrNamespace.Length).Split(';');
					string assembly = null;
					if (parts.Length > 1 && parts[1].Trim().StartsWith(STR_Assembly))
						assembly = parts[1].Trim().Substring(STR_Assembly.Length);
					result.Add(new NamespaceInfo(parts[0].Trim(), assembly));
				}
			}
			return result;
		}
	}
}

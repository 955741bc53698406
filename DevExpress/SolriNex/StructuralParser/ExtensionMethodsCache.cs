/*
 * Finds extension methods by name within a scope element. GetMethods scans the scope's descendants
 * once and stores the list under that element; each Get then filters the stored list by name.
 * Clear drops every list, so the next Get scans again.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The extension methods of the project's namespaces and types by name, gathered once per
	/// namespace or type until cleared.
	/// </summary>
	public class ExtensionMethodsCache {
		Dictionary<IElement, IElementCollection> _Methods = new Dictionary<IElement, IElementCollection>();

		public void Clear() {
			_Methods.Clear();
		}
		public IElementCollection Get(IElement scope, string name, bool caseSensitive) {
			// A new collection on each call, so a caller that changes it leaves the stored list
			// intact.
			IElementCollection result = new IElementCollection();
			foreach (IElement element in GetMethods(scope))
				if (LiteModelUtils.NamesMatch(element.Name, name, caseSensitive))
					result.Add(element);
			return result;
		}
		IElementCollection GetMethods(IElement scope) {
			IElementCollection methods;
			if (_Methods.TryGetValue(scope, out methods))
				return methods;
			methods = new IElementCollection();
			foreach (IElement element in scope.AllChildren) {
				IMethodElement method = element as IMethodElement;
				if (method != null && method.IsExtensionMethod())
					methods.Add(element);
			}
			_Methods[scope] = methods;
			return methods;
		}
	}
}

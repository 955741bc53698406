namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Resolves a simple name through the using directives (imports) of one scope: a type of that
	/// name in an imported namespace, or, with ResolveUsingNamespace set, the imported namespace
	/// itself when the name is its last part.
	/// </summary>
	public class UsingDeclarationResolver {
		bool _ResolveUsingNamespace;

		static string GetImportedName(IElement element) {
			IUsingDeclarationStatement statement = element as IUsingDeclarationStatement;
			if (statement != null)
				element = statement.NamespaceReference;
			INamespaceReference reference = element as INamespaceReference;
			return reference == null ? null : reference.Name;
		}
		static IElement GetRoot(IElement element) {
			while (element.Parent != null)
				element = element.Parent;
			return element;
		}
		/// <summary>
		/// Walks a dotted namespace name down from the root of the tree.
		/// </summary>
		static IElement FindNamespace(IElement root, string fullName, bool caseSensitive) {
			IElement scope = root;
			foreach (string part in fullName.Split('.')) {
				IElement next = null;
				foreach (IElement child in scope.Children)
					if (ElementFilters.IsNamespace(child) && LiteModelUtils.NamesMatch(child.Name, part, caseSensitive)) {
						next = child;
						break;
					}
				if (next == null)
					return null;
				scope = next;
			}
			return scope;
		}
		public IElement Resolve(IElement scope, IExpression expression, string name) {
			if (scope == null || string.IsNullOrEmpty(name))
				return null;
			bool caseSensitive = LiteModelUtils.IsCaseSensitive(scope);
			IElement root = GetRoot(scope);
			UsingDeclarationFilter filter = new UsingDeclarationFilter();
			foreach (IElement child in scope.Children) {
				if (!filter.Apply(child))
					continue;
				string imported = GetImportedName(child);
				if (string.IsNullOrEmpty(imported))
					continue;
				IElement ns = FindNamespace(root, imported, caseSensitive);
				if (ns == null)
					continue;
				if (_ResolveUsingNamespace && LiteModelUtils.NamesMatch(ns.Name, name, caseSensitive))
					return ns;
				IElement type = LiteModelUtils.FindTypeOrNamespace(ns, name, false, caseSensitive);
				if (type != null && ElementFilters.IsType(type))
					return type;
			}
			return null;
		}
		/// <summary>
		/// The same lookup through the directives at the top of start's file.
		/// </summary>
		public IElement ResolveFileLevel(IElement start, IExpression expression, string name) {
			if (start == null)
				return null;
			return Resolve(GetRoot(start), expression, name);
		}
		public bool ResolveUsingNamespace {
			get { return _ResolveUsingNamespace; }
			set { _ResolveUsingNamespace = value; }
		}
	}
}

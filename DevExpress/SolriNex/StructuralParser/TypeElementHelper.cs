namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The ITypeElement members every type kind computes the same way from its children and
	/// ancestors.
	/// </summary>
	static class TypeElementHelper {
		public static IMemberElementCollection GetMembers(IElement type) {
			MemberElementCollection members = new MemberElementCollection();
			foreach (IElement child in type.Children)
				if (child is IMemberElement && !(child is ITypeParameter))
					members.Add((IMemberElement)child);
			return members;
		}
		public static ITypeParameterCollection GetTypeParameters(IElement element) {
			TypeParameterCollection parameters = new TypeParameterCollection();
			foreach (IElement child in element.Children)
				if (child is ITypeParameter)
					parameters.Add((ITypeParameter)child);
			return parameters;
		}
		/// <summary>
		/// The first member with the name that the filter passes; with searchInAncestors the base
		/// types (resolved through the registered services) are searched next.
		/// </summary>
		public static IElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors) {
			foreach (IMemberElement member in type.Members)
				if (member.Name == name && (filter == null || filter.Apply(member)))
					return member;
			if (!searchInAncestors || ParserServices.LanguageService == null || !ParserServices.HasSourceModelService)
				return null;
			SourceTreeResolver resolver = new SourceTreeResolver();
			ITypeElement[] bases = resolver.ResolveAllBaseTypes(type);
			if (bases == null)
				return null;
			foreach (ITypeElement baseType in bases) {
				IElement result = baseType == null ? null : FindMember(baseType, name, filter, false);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// True when the type names the other one (by full name) among its ancestors, directly or
		/// through the types those resolve to.
		/// </summary>
		public static bool DescendsFrom(ITypeElement type, ITypeElement ancestor) {
			if (type == null || ancestor == null || type == ancestor)
				return false;
			if (ParserServices.LanguageService == null || !ParserServices.HasSourceModelService)
				return false;
			return DescendsFrom(new SourceTreeResolver(), type, ancestor);
		}
		internal static bool DescendsFrom(SourceTreeResolver resolver, ITypeElement type, ITypeElement ancestor) {
			ITypeElement[] bases = resolver.ResolveAllBaseTypes(type);
			if (bases == null)
				return false;
			foreach (ITypeElement baseType in bases)
				if (baseType == ancestor || (baseType != null && baseType.FullName == ancestor.FullName))
					return true;
			return false;
		}
		public static bool Is(ITypeElement type, string fullTypeName) {
			if (type == null || fullTypeName == null)
				return false;
			if (type.FullName == fullTypeName)
				return true;
			if (ParserServices.LanguageService == null || !ParserServices.HasSourceModelService)
				return false;
			ITypeElement[] bases = new SourceTreeResolver().ResolveAllBaseTypes(type);
			if (bases != null)
				foreach (ITypeElement baseType in bases)
					if (baseType != null && baseType.FullName == fullTypeName)
						return true;
			return false;
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Basic's My.Forms: each form class of the project is a property of My.Forms named after the
	/// form. Other languages have no such members.
	/// </summary>
	public static class MyFormsResolver {
		public static IElementCollection ResolveMyFormsProperty(SourceTreeResolver resolver, IElement context, string name) {
			ILanguageService languageService = resolver == null ? null : resolver.LanguageService;
			if (languageService == null || !languageService.IsBasic || context == null || context.Name != "MyForms")
				return null;
			IElement form = resolver.ResolveType(context, name);
			if (!(form is IClassElement))
				return null;
			IElementCollection result = new IElementCollection();
			result.Add(form);
			return result;
		}
	}
}

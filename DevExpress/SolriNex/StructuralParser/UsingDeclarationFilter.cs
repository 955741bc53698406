/*
 * Accepts namespace references outright, and using-declaration statements only when they hold a
 * namespace reference. Anything else, including null, is rejected.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class UsingDeclarationFilter: ElementFilterBase {
		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			if(element is INamespaceReference)
				return true;
			IUsingDeclarationStatement usingDeclaration = element as IUsingDeclarationStatement;
			if(usingDeclaration == null)
				return false;
			if(usingDeclaration.NamespaceReference == null) 
				return false;
			return true;
		}
	}

}

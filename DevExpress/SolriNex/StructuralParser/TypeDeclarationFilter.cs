/*
 * Matches elements whose IsTypeDeclaration flag is set and does not search inside members. The
 * static check is shared by other filters.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class TypeDeclarationFilter : ElementFilterBase {

		public TypeDeclarationFilter() {
        }


		public override bool Apply(IElement element) {
			return IsTypeDeclaration(element);
		}

		public override bool SkipChildren(IElement element) {
			return MemberFilter.IsMember(element);
		}

		public static bool IsTypeDeclaration(IElement element) {
			if(element == null)
				return false;
			return element.IsTypeDeclaration;
		}
	}
}

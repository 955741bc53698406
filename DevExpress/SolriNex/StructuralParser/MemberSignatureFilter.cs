/*
 * Accepts an element only if it matches a fixed member: by full signature through SignatureHelper
 * when that member has parameters, otherwise by name.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class MemberSignatureFilter : ElementFilterBase {
		ISourceTreeResolver _Resolver;
		IMemberElement _Member;

		public MemberSignatureFilter(ISourceTreeResolver resolver, IMemberElement member) {
			this._Resolver = resolver;
			this._Member = member;
		}

		public override bool Apply(IElement element) {
			// A parameterized target rejects any candidate that has no parameters, even one with
			// the same name.
			if(_Member is IWithParameters) {
				if(!(element is IWithParameters))
					return false;
				return SignatureHelper.SignaturesMatch(_Resolver, (IWithParameters)_Member, (IWithParameters)element);
			}
			else
				return LiteModelUtils.NamesMatch(element, _Member);
		}
	}
}

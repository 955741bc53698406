/*
 * The visibility values a member can carry, from Private through Illegal.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum MemberVisibility {
		Private,
		Protected,
		Internal,
		ProtectedInternal,
		Public,
		Published,
		Local,
		Param,
		Default,
		Illegal
	}
}

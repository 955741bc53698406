/*
 * A type reference that also gives the type element it stands for, through AnonymousType.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAnonymousTypeReferenceExpression : ITypeReferenceExpression {
		ITypeElement AnonymousType { get; }
	}
}

/*
 * A reference to a type, covering generic TypeArguments, array rank, nullable and pointer forms,
 * and the element type of a wrapped type. IsTypeParameter and UsesTypeParameters test it against a
 * generic element's parameters.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeReferenceExpression : IReferenceExpression {
		ITypeReferenceExpression BaseType { get; }
		bool HasElementType { get; }
		bool IsNullable { get; }
		ITypeReferenceExpressionCollection TypeArguments { get; }
		bool IsArrayType { get; }
		TypeReferenceType TypeReferenceType { get; }
		bool IsGeneric { get; }
		ITypeReferenceExpression GetElementType();
		/// <summary>
		/// This redeclares the inherited FullSignature with the same type, which hides the base
		/// member.
		/// </summary>
		string FullSignature { get; }
		bool IsTypeParameter(IGenericElement generic);
		int Rank { get; }
		bool UsesTypeParameters(IGenericElement generic);
		bool IsPointerType { get; }
	}
}

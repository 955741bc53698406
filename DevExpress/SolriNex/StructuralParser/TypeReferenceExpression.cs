namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A type named in code ("int", "Base", "System.Text.StringBuilder", "List&lt;T&gt;"); a
	/// qualified name keeps its qualifier as the source, type arguments are child nodes. An array
	/// ("int[,]") or pointer ("int*") keeps its element type as the source, a nullable ("int?") its
	/// underlying type, which is not an element type.
	/// </summary>
	public class TypeReferenceExpression : ReferenceExpression, ITypeReferenceExpression {
		ITypeReferenceExpressionCollectionImpl _TypeArguments = new ITypeReferenceExpressionCollectionImpl();
		TypeReferenceType _TypeReferenceType;
		int _Rank;

		public TypeReferenceExpression(string name) : this(null, name) {
		}
		public TypeReferenceExpression(string name, SourceRange range) : this(null, name) {
			SetRange(range);
		}
		public TypeReferenceExpression(Expression source, string name) : base(source, name) {
		}
		public TypeReferenceExpression(TypeReferenceExpression elementType, TypeReferenceType kind, int rank)
			: base(elementType, elementType.Name + (kind == TypeReferenceType.Array ? "[" + new string(',', rank - 1) + "]" : kind == TypeReferenceType.Nullable ? "?" : "*")) {
			_TypeReferenceType = kind;
			_Rank = rank;
		}
		public void AddTypeArgument(TypeReferenceExpression typeArgument) {
			_TypeArguments.Add(typeArgument);
			AddNode(typeArgument);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.TypeReferenceExpression; }
		}
		public ITypeReferenceExpression BaseType {
			get { return Source as ITypeReferenceExpression; }
		}
		public bool HasElementType {
			get { return IsArrayType || IsPointerType; }
		}
		public bool IsNullable {
			get { return _TypeReferenceType == TypeReferenceType.Nullable; }
		}
		public ITypeReferenceExpressionCollection TypeArguments {
			get { return _TypeArguments; }
		}
		public bool IsArrayType {
			get { return _TypeReferenceType == TypeReferenceType.Array; }
		}
		public TypeReferenceType TypeReferenceType {
			get { return _TypeReferenceType; }
		}
		public bool IsGeneric {
			get { return _TypeArguments.Count > 0; }
		}
		public ITypeReferenceExpression GetElementType() {
			return HasElementType ? BaseType : null;
		}
		public int Rank {
			get { return _Rank; }
		}
		public bool IsPointerType {
			get { return _TypeReferenceType == TypeReferenceType.Pointer; }
		}
		public bool IsTypeParameter(IGenericElement generic) {
			return ArgumentsHelper.IsTypeParameter(this, generic);
		}
		public bool UsesTypeParameters(IGenericElement generic) {
			return ArgumentsHelper.UsesTypeParameters(this, generic);
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A type named in code ("int", "Base", "System.Text.StringBuilder", "List&lt;T&gt;"); a
	/// qualified name keeps its qualifier as the source, type arguments are child nodes.
	/// </summary>
	public class TypeReferenceExpression : ReferenceExpression, ITypeReferenceExpression {
		ITypeReferenceExpressionCollectionImpl _TypeArguments = new ITypeReferenceExpressionCollectionImpl();

		public TypeReferenceExpression(string name) : this(null, name) {
		}
		public TypeReferenceExpression(string name, SourceRange range) : this(null, name) {
			SetRange(range);
		}
		public TypeReferenceExpression(Expression source, string name) : base(source, name) {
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
			get { return false; }
		}
		public bool IsNullable {
			get { return false; }
		}
		public ITypeReferenceExpressionCollection TypeArguments {
			get { return _TypeArguments; }
		}
		public bool IsArrayType {
			get { return false; }
		}
		public TypeReferenceType TypeReferenceType {
			get { return TypeReferenceType.Simple; }
		}
		public bool IsGeneric {
			get { return _TypeArguments.Count > 0; }
		}
		public ITypeReferenceExpression GetElementType() {
			return null;
		}
		public int Rank {
			get { return 0; }
		}
		public bool IsPointerType {
			get { return false; }
		}
		public bool IsTypeParameter(IGenericElement generic) {
			return ArgumentsHelper.IsTypeParameter(this, generic);
		}
		public bool UsesTypeParameters(IGenericElement generic) {
			return ArgumentsHelper.UsesTypeParameters(this, generic);
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The cache key of a type reference that names a type from an assembly: such references are
	/// cached by assembly and full signature instead of by the expression itself.
	/// </summary>
	public class ExpressionCacheInfo {
		string _FullSignature;
		string _AssemblyName;
		ITypeReferenceExpression _TypeRef;

		ExpressionCacheInfo(ITypeReferenceExpression typeRef, string assemblyName) {
			_TypeRef = typeRef;
			_AssemblyName = assemblyName;
			_FullSignature = assemblyName + typeRef.FullSignature;
		}
		/// <summary>
		/// Returns the info of a type reference that lives in an assembly model, else null.
		/// </summary>
		public static ExpressionCacheInfo GetMetaDataTypeRef(IExpression expression) {
			ITypeReferenceExpression typeRef = expression as ITypeReferenceExpression;
			if (typeRef == null || !typeRef.InReferencedAssembly || typeRef.AssemblyModel == null)
				return null;
			return new ExpressionCacheInfo(typeRef, typeRef.AssemblyModel.Name);
		}
		public string FullSignature {
			get { return _FullSignature; }
			set { _FullSignature = value; }
		}
		public string AssemblyName {
			get { return _AssemblyName; }
		}
		public ITypeReferenceExpression TypeRef {
			get { return _TypeRef; }
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The best common type of a set of expressions, as for the elements of "new[] { 1, 2L }":
	/// literals are promoted to the widest of their types; created objects give their type.
	/// </summary>
	public class TypeInference {
		public ITypeReferenceExpression InferBestCommonType(IExpressionCollection expressions) {
			if (expressions == null || expressions.Count == 0)
				return null;
			PrimitiveType primitive = PrimitiveType.Unknown;
			ITypeReferenceExpression objectType = null;
			for (int i = 0; i < expressions.Count; i++) {
				IExpression expression = expressions[i];
				IPrimitiveExpression literal = expression as IPrimitiveExpression;
				if (literal != null) {
					if (literal.Value == null)
						continue;	// null fits any reference type
					primitive = primitive == PrimitiveType.Unknown ? PrimitiveTypeUtils.PromoteType(literal.PrimitiveType) : PrimitiveTypeUtils.PromoteTypes(primitive, literal.PrimitiveType);
					continue;
				}
				IObjectCreationExpression creation = expression as IObjectCreationExpression;
				if (creation == null || creation.ObjectType == null)
					return null;
				if (objectType != null && objectType.FullSignature != creation.ObjectType.FullSignature)
					return null;
				objectType = creation.ObjectType;
			}
			if (objectType != null)
				return primitive == PrimitiveType.Unknown ? objectType : null;
			if (primitive == PrimitiveType.Unknown)
				return null;
			return LiteModelUtils.CreateTypeReferenceExpression(PrimitiveTypeUtils.GetFullTypeName(primitive));
		}
	}
}

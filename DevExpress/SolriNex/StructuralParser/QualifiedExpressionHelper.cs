namespace DevExpress.SolriNex.StructuralParser {
	public static class QualifiedExpressionHelper {
		/// <summary>
		/// True when the expression is a chain of plain names ("A.B.C"): every link is a reference
		/// whose source is again such a reference or nothing, so the chain can be read as one full
		/// name.
		/// </summary>
		public static bool HasCleanReferences(IExpression expression) {
			IReferenceExpression reference = expression as IReferenceExpression;
			while (reference != null) {
				if (reference is IMethodReferenceExpression || reference is IThisReferenceExpression || reference is IBaseReferenceExpression)
					return false;
				if (string.IsNullOrEmpty(reference.Name))
					return false;
				IExpression source = reference.Source;
				if (source == null)
					return true;
				reference = source as IReferenceExpression;
			}
			return false;
		}
	}
}

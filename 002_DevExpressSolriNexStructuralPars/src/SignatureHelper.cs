namespace DevExpress.SolriNex.StructuralParser {
	public static class SignatureHelper {
		public static bool IsParameterListEmpty(IParameterElementCollection parameters) {
			return parameters == null || parameters.Count == 0;
		}
	}
}

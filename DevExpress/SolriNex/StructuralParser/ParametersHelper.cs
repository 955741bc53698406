namespace DevExpress.SolriNex.StructuralParser {
	public static class ParametersHelper {
		/// <summary>
		/// The optional parameters of a member, in declaration order; empty for null.
		/// </summary>
		public static IElementCollection GetOptionalParameters(IWithParameters member) {
			IElementCollection result = new IElementCollection();
			if (member == null || member.Parameters == null)
				return result;
			for (int i = 0; i < member.Parameters.Count; i++)
				if (member.Parameters[i].IsOptional)
					result.Add(member.Parameters[i]);
			return result;
		}
	}
}

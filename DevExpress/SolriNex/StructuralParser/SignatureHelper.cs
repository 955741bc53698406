/*
 * Decides whether two members have the same signature. Parameter types are compared through the
 * resolver's resolved types when both sides resolve, and otherwise by their simple type names. A
 * null parameter list counts as empty.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public static class SignatureHelper {
		public static bool IsParameterListEmpty(IParameterElementCollection parameters) {
			return parameters == null || parameters.Count == 0;
		}
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second) {
			return SignaturesMatch(resolver, first, second, false);
		}
		/// <summary>
		/// Two members match when their names do (without an interface qualifier when
		/// ignoreInterfaceName is set) and their parameters agree in count, direction and type.
		/// </summary>
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second, bool ignoreInterfaceName) {
			if (first == null || second == null)
				return false;
			string firstName = first.Name;
			string secondName = second.Name;
			// With the qualifier stripped, "IDisposable.Dispose" and "Dispose" both become
			// "Dispose" and so match.
			if (ignoreInterfaceName) {
				firstName = StripQualifier(firstName);
				secondName = StripQualifier(secondName);
			}
			if (firstName != secondName)
				return false;
			IParameterElementCollection firstParameters = first.Parameters;
			IParameterElementCollection secondParameters = second.Parameters;
			// A null list counts as zero parameters, so a null list and an empty list are equal.
			int count = firstParameters == null ? 0 : firstParameters.Count;
			if (count != (secondParameters == null ? 0 : secondParameters.Count))
				return false;
			for (int i = 0; i < count; i++) {
				IParameterElement firstParameter = firstParameters[i];
				IParameterElement secondParameter = secondParameters[i];
				if (firstParameter.Direction != secondParameter.Direction)
					return false;
				if (resolver != null) {
					IElement firstType = resolver.ResolveElementType(firstParameter);
					IElement secondType = resolver.ResolveElementType(secondParameter);
					// If either type fails to resolve, the check falls through to the simple-name
					// test below.
					if (firstType != null && secondType != null) {
						if (!CodeAnalysis.TypeComparer.TypesAreEqual(resolver, firstType, secondType))
							return false;
						// The resolver's verdict is final here, so the simple-name test is
						// skipped.
						continue;
					}
				}
				if (LiteModelUtils.GetSimpleElementTypeName(firstParameter) != LiteModelUtils.GetSimpleElementTypeName(secondParameter))
					return false;
			}
			return true;
		}
		static string StripQualifier(string name) {
			if (name == null)
				return null;
			int index = name.LastIndexOf('.');
			// Keeps only what follows the last dot: "A.B.C" gives "C", and a name without a dot is
			// returned unchanged.
			return index < 0 ? name : name.Substring(index + 1);
		}
	}
}

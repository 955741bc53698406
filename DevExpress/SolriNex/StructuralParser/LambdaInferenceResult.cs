using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What inference found for a lambda: the delegate type it converts to and the types of its
	/// parameters, keyed by parameter name.
	/// </summary>
	public class LambdaInferenceResult {
		ITypeReferenceExpression _LambdaType;
		Hashtable _LambdaParameters = new Hashtable();

		public ITypeReferenceExpression LambdaType {
			get { return _LambdaType; }
			set { _LambdaType = value; }
		}
		public Hashtable LambdaParameters {
			get { return _LambdaParameters; }
		}
	}
}

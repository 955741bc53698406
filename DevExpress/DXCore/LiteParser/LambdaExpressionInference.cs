using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.DXCore.LiteParser {
	/// <summary>
	/// Infers a lambda's delegate type from where it stands (a variable it initializes, or a
	/// parameter it is passed to) and its implicitly typed parameters from that delegate's
	/// parameters.
	/// </summary>
	public class LambdaExpressionInference {
		SourceTreeResolver _Resolver;

		public LambdaExpressionInference(SourceTreeResolver resolver) {
			_Resolver = resolver;
		}
		public LambdaInferenceResult Resolve(IAnonymousMethodExpression expression) {
			LambdaInferenceResult result = new LambdaInferenceResult();
			if (expression == null)
				return result;
			IElement target = MemberWithParametersSearcher.FindDelegateInContext(_Resolver, expression);
			IDelegateElement delegateType = target as IDelegateElement;
			if (delegateType == null)
				return result;
			result.LambdaType = LiteModelUtils.CreateTypeReferenceExpression(delegateType);
			IParameterElementCollection delegateParameters = delegateType.Parameters;
			IParameterElementCollection lambdaParameters = expression.Parameters;
			if (delegateParameters == null || lambdaParameters == null)
				return result;
			for (int i = 0; i < lambdaParameters.Count && i < delegateParameters.Count; i++)
				result.LambdaParameters[lambdaParameters[i].Name] = delegateParameters[i].Type;
			return result;
		}
	}
}

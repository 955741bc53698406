using System;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// This filter takes "methods" with parameters,
	/// and leaves only those that have params count 
	/// equivalent to parameters.Count.
	/// </summary>
	public class ParamsCountFilter : ElementFilterBase {
		IExpressionCollection _Arguments;

		public ParamsCountFilter(IExpressionCollection arguments) {
			this._Arguments = arguments;
		}
		
		bool HasParamsArray(IParameterElementCollection parameters) {
			if(parameters == null || parameters.Count == 0)
				return false;
			return parameters[parameters.Count - 1].IsParamArray;
		}

		bool HasOptionalParameters(IParameterElementCollection parameters, out int optionalParamsCount) {
			optionalParamsCount = 0;
			if(parameters == null || parameters.Count == 0)
				return false;
			for(int i = 0; i < parameters.Count; i++) {
				IParameterElement p = parameters[i];
				if(p == null)
					continue;
				if(p.IsOptional)
					optionalParamsCount++;
			}
			return optionalParamsCount > 0;
		}

		/// <summary>
		/// An empty parameter list fits only an empty or null argument list. A params array needs
		/// at least count minus one arguments; optional parameters allow from required count up to
		/// total (with no upper bound before a params array); otherwise counts must be equal. E.g.
		/// three parameters with one optional accept two or three arguments.
		/// </summary>
		bool CompareParametersCount(IParameterElementCollection parameters, IExpressionCollection arguments) {
			if (SignatureHelper.IsParameterListEmpty(parameters))
				if (arguments == null || arguments.Count == 0)
					return true;
			if(parameters == null || arguments == null)
				return false;
			if(parameters.Count == 0)
				return false;
			int optionalParamsCount;
			if ((HasParamsArray(parameters) && arguments.Count < parameters.Count - 1)
				|| (HasOptionalParameters(parameters, out optionalParamsCount) && arguments.Count < (parameters.Count - optionalParamsCount))
				|| (!HasParamsArray(parameters) && HasOptionalParameters(parameters, out optionalParamsCount) && arguments.Count > parameters.Count)
				|| (!HasParamsArray(parameters) && !HasOptionalParameters(parameters, out optionalParamsCount) && parameters.Count != arguments.Count))
				return false;
			return true;
		}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			if(!(element is IWithParameters))
				return false;
			IWithParameters withParameters = (IWithParameters)element;
			return CompareParametersCount(withParameters.Parameters, _Arguments);
		}
	}

}

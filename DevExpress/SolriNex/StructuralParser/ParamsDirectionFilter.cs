/*
 * Rejects members whose parameter directions differ from the directions written on the call's
 * arguments. Parameters are compared with arguments by position. An argument without a direction
 * marker counts as In, and so does a null parameter. An empty parameter list passes whatever the
 * arguments are.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class ParamsDirectionFilter : ElementFilterBase {
		IExpressionCollection _Arguments;

		public ParamsDirectionFilter(IExpressionCollection arguments) {
			this._Arguments = arguments;
		}

		ArgumentDirection GetParamDirection(IParameterElement param) {
			if(param == null)
				return ArgumentDirection.In;
			return param.Direction;
		}

		/// <summary>
		/// Only an IArgumentDirectionExpression carries a direction; every other argument, and
		/// null, counts as In.
		/// </summary>
		ArgumentDirection GetExpressionDirection(IExpression expression) {
			if(expression == null)
				return ArgumentDirection.In;
			if(!(expression is IArgumentDirectionExpression))
				return ArgumentDirection.In;
			IArgumentDirectionExpression argDirection = expression as IArgumentDirectionExpression;
			return argDirection.Direction;
		}


		/// <summary>
		/// The walk succeeds as soon as it meets a params-array or optional parameter, so no later
		/// position is checked. For example, a leading parameter whose direction is not In fails
		/// against a plain argument.
		/// </summary>
		bool CompareParamDirections(IParameterElementCollection parameters, IExpressionCollection arguments) {
			if (SignatureHelper.IsParameterListEmpty(parameters))
				return true;

			for(int i = 0; i < parameters.Count; i++) {
				IParameterElement param = parameters[i];
				if(param.IsParamArray || param.IsOptional)
					return true;
				ArgumentDirection direction = GetParamDirection(param);
				// When this runs after ParamsCountFilter, as in ParamsCountAndDirectionFilter,
				// arguments holds an entry for each position checked before the first params-array
				// or optional parameter.
				ArgumentDirection argDirection = GetExpressionDirection(arguments[i]);
				if(argDirection != direction)
					return false;
			}
			return true;
		}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			if(!(element is IWithParameters))
				return false;
			IWithParameters withParameters = (IWithParameters)element;
			return CompareParamDirections(withParameters.Parameters, _Arguments);
		}
	}

}

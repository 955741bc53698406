using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	/// <summary>
	/// Passes the members whose parameters accept the types of a call's arguments under the
	/// current conversion mode.
	/// </summary>
	public class MembersByArgumentTypesFilter : ElementFilterBase {
		ISourceTreeResolver _Resolver;
		IExpressionCollection _Arguments;
		Hashtable _ArgumentTypes;
		TypeConversionMode _Mode;
		Hashtable _MinMatchTable;
		bool _CheckExtensionMethod;

		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, Hashtable argumentTypes, TypeConversionMode mode) {
			_Resolver = resolver;
			_Arguments = arguments;
			_ArgumentTypes = argumentTypes;
			_Mode = mode;
		}
		public override bool Apply(IElement element) {
			IWithParameters member = element as IWithParameters;
			if (member == null)
				return false;
			IParameterElementCollection parameters = member.Parameters;
			int argCount = _Arguments == null ? 0 : _Arguments.Count;
			// An extension method's first parameter is its receiver, not an argument.
			int first = _CheckExtensionMethod && element is IMethodElement && ((IMethodElement)element).IsExtensionMethod() ? 1 : 0;
			int paramCount = parameters == null ? 0 : parameters.Count;
			for (int i = 0; i < argCount; i++) {
				int paramIndex = i + first;
				IParameterElement parameter = null;
				if (paramIndex < paramCount)
					parameter = parameters[paramIndex];
				else if (paramCount > 0 && parameters[paramCount - 1].IsParamArray)
					parameter = parameters[paramCount - 1];
				if (parameter == null)
					return false;
				IExpression argument = ArgumentsHelper.GetArgument(_Arguments, i, parameter.Name);
				if (argument == null)
					return false;
				IAnonymousMethodExpression anonymous = argument as IAnonymousMethodExpression;
				if (anonymous != null) {
					bool strict;
					if (!HasLambdaConversion(parameter, anonymous, _Mode, out strict))
						return false;
					continue;
				}
				IElement argumentType = _ArgumentTypes == null ? null : _ArgumentTypes[argument] as IElement;
				if (argumentType == null)
					continue;	// an argument of unknown type does not rule a member out
				// Where some candidate takes the argument's type exactly, only such candidates pass.
				object exactOnly = _MinMatchTable == null ? null : _MinMatchTable[argument];
				if (exactOnly is bool && !(bool)exactOnly && !parameter.IsParamArray) {
					if (!TypeComparer.TypesAreEqual(_Resolver, argumentType, parameter.Type))
						return false;
					continue;
				}
				if (!ArgumentsHelper.HasParamConversion(_Resolver, parameter, argumentType, argument, _Mode)) {
					// A params parameter also takes its element type.
					if (!parameter.IsParamArray || !HasElementConversion(parameter, argumentType))
						return false;
				}
			}
			return true;
		}
		bool HasElementConversion(IParameterElement parameter, IElement argumentType) {
			ITypeReferenceExpression type = parameter.Type as ITypeReferenceExpression;
			if (type == null || !type.IsArrayType)
				return false;
			IElement elementType = _Resolver.ResolveType(type.GetElementType());
			return TypeComparer.HasConversion(_Resolver, argumentType, elementType, _Mode);
		}
		/// <summary>
		/// A lambda converts to a delegate parameter whose parameter count it matches; the
		/// conversion is strict when the parameter's type is not a delegate at all.
		/// </summary>
		public bool HasLambdaConversion(IParameterElement parameter, IAnonymousMethodExpression expression, TypeConversionMode mode, out bool hasStrictConversion) {
			hasStrictConversion = false;
			if (parameter == null || expression == null)
				return false;
			IDelegateElement target = _Resolver.ResolveElementType(parameter) as IDelegateElement;
			if (target == null) {
				hasStrictConversion = true;
				return false;
			}
			int expected = target.Parameters == null ? 0 : target.Parameters.Count;
			int actual = expression.Parameters == null ? 0 : expression.Parameters.Count;
			return expected == actual;
		}
		public TypeConversionMode Mode {
			get { return _Mode; }
			set { _Mode = value; }
		}
		public Hashtable MinMatchTable {
			get { return _MinMatchTable; }
			set { _MinMatchTable = value; }
		}
		public bool CheckExtensionMethod {
			get { return _CheckExtensionMethod; }
			set { _CheckExtensionMethod = value; }
		}
	}
}

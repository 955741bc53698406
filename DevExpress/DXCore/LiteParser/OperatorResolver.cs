using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.DXCore.LiteParser {
	/// <summary>
	/// Finds the result type of an operator applied to operands of user types: a static operator
	/// method (op_Addition, op_UnaryNegation, ...) declared by one of the operand types.
	/// </summary>
	public class OperatorResolver {
		SourceTreeResolver _Resolver;

		public OperatorResolver(SourceTreeResolver resolver) {
			_Resolver = resolver;
		}
		static string GetOperatorName(BinaryOperatorType type) {
			switch (type) {
				case BinaryOperatorType.Add: return "op_Addition";
				case BinaryOperatorType.Subtract: return "op_Subtraction";
				case BinaryOperatorType.Multiply: return "op_Multiply";
				case BinaryOperatorType.Divide: return "op_Division";
				case BinaryOperatorType.Modulus: return "op_Modulus";
				case BinaryOperatorType.BitwiseAnd: return "op_BitwiseAnd";
				case BinaryOperatorType.BitwiseOr: return "op_BitwiseOr";
				case BinaryOperatorType.ExclusiveOr: return "op_ExclusiveOr";
				case BinaryOperatorType.ShiftLeft: return "op_LeftShift";
				case BinaryOperatorType.ShiftRight: return "op_RightShift";
			}
			return null;
		}
		static string GetOperatorName(UnaryOperatorType type) {
			switch (type) {
				case UnaryOperatorType.UnaryPlus: return "op_UnaryPlus";
				case UnaryOperatorType.UnaryNegation: return "op_UnaryNegation";
				case UnaryOperatorType.Increment: return "op_Increment";
				case UnaryOperatorType.Decrement: return "op_Decrement";
			}
			return null;
		}
		IElement FindOperatorResult(ITypeElement type, string name, int parameterCount) {
			if (type == null || name == null || type.Members == null)
				return null;
			foreach (IMemberElement member in type.Members) {
				IMethodElement method = member as IMethodElement;
				if (method == null || !method.IsStatic || method.Name != name)
					continue;
				if (method.Parameters == null || method.Parameters.Count != parameterCount)
					continue;
				return _Resolver.ResolveElementType(method);
			}
			return null;
		}
		/// <summary>
		/// The return type of the operator declared by the left, then the right operand's type;
		/// null when neither declares one (the primitive rules apply then).
		/// </summary>
		public IElement ResolveBinaryOperator(IBinaryOperatorExpression expression, IElement leftType, IElement rightType) {
			if (expression == null)
				return null;
			string name = GetOperatorName(expression.BinaryOperator);
			IElement result = FindOperatorResult(leftType as ITypeElement, name, 2);
			if (result == null && rightType != leftType)
				result = FindOperatorResult(rightType as ITypeElement, name, 2);
			return result;
		}
		/// <summary>
		/// A user operator's return type; else ++ and -- keep the operand's type, and + and - on a
		/// primitive give its promoted type.
		/// </summary>
		public IElement ResolveUnaryOperator(IUnaryOperatorExpression expression, IElement type) {
			if (expression == null || type == null)
				return null;
			IElement result = FindOperatorResult(type as ITypeElement, GetOperatorName(expression.UnaryOperator), 1);
			if (result != null)
				return result;
			if (expression.UnaryOperator == UnaryOperatorType.Increment || expression.UnaryOperator == UnaryOperatorType.Decrement)
				return type;
			if (PrimitiveTypeUtils.IsPrimitiveType(type.FullName)) {
				PrimitiveType promoted = PrimitiveTypeUtils.PromoteType(type);
				return _Resolver.Resolve(expression, promoted);
			}
			return type;
		}
	}
}

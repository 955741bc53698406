namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Picks methods of a method group by the delegate type the context expects, as in
	/// "Action&lt;int&gt; a = M;" or "Run(M)".
	/// </summary>
	public static class MemberWithParametersSearcher {
		/// <summary>
		/// The delegate type the expression is converted to: the type of the variable it
		/// initializes or is assigned to, or of the parameter it is passed to.
		/// </summary>
		public static IElement FindDelegateInContext(SourceTreeResolver resolver, IExpression expression) {
			if (resolver == null || expression == null)
				return null;
			IElement parent = expression.Parent;
			IElement target = null;
			if (parent is IBaseVariable)
				target = parent;
			else if (parent is IAssignmentExpression && ((IAssignmentExpression)parent).LeftSide != expression)
				target = resolver.ResolveExpression(((IAssignmentExpression)parent).LeftSide);
			else if (parent is IMethodCallExpression) {
				IMethodCallExpression call = (IMethodCallExpression)parent;
				int index = IndexOf(call.Arguments, expression);
				IElement method = index < 0 ? null : resolver.FindFirstDeclaration(call.Source);
				IWithParameters withParameters = method as IWithParameters;
				if (withParameters != null && withParameters.Parameters != null && index < withParameters.Parameters.Count)
					target = withParameters.Parameters[index];
			}
			if (target == null)
				return null;
			IDelegateElement result = resolver.ResolveElementType(target) as IDelegateElement;
			if (result == null && target is IDelegateElement)
				result = (IDelegateElement)target;
			return result;
		}
		static int IndexOf(IExpressionCollection arguments, IExpression expression) {
			if (arguments == null)
				return -1;
			for (int i = 0; i < arguments.Count; i++)
				if (arguments[i] == expression)
					return i;
			return -1;
		}
		/// <summary>
		/// Keeps the methods whose parameter count matches the expected delegate's; with no
		/// delegate in context, or none matching, the group is returned as it is.
		/// </summary>
		public static IElementCollection FilterByContext(SourceTreeResolver resolver, IExpression expression, IElementCollection members) {
			IDelegateElement target = FindDelegateInContext(resolver, expression) as IDelegateElement;
			if (target == null || members == null)
				return members;
			int expected = target.Parameters == null ? 0 : target.Parameters.Count;
			IElementCollection result = new IElementCollection();
			foreach (IElement member in members) {
				IWithParameters method = member as IWithParameters;
				int count = method == null || method.Parameters == null ? 0 : method.Parameters.Count;
				if (count == expected)
					result.Add(member);
			}
			return result.Count > 0 ? result : members;
		}
	}
}

/*
 * Decides whether two elements stand for the same type, and whether a value of one type converts
 * to another under a TypeConversionMode. Both public checks first turn type references into types
 * through the resolver. They then compare the elements by reference or by full name, with names
 * normalized through PrimitiveTypeUtils. HasConversion tries its rules in a fixed order, and the
 * narrowing and downcast rules come last, only in the two explicit modes. SatisfiesConstraints
 * calls back into HasConversion for each constraint of a type parameter.
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis {
	/// <summary>
	/// Type identity and the conversions a C#-like language allows between two resolved types.
	/// </summary>
	public static class TypeComparer {
		// Implicit numeric conversions: each type converts to the types after it in its row.
		static readonly string[][] s_NumericConversions = new string[][] {
			new string[] { "System.SByte", "System.Int16", "System.Int32", "System.Int64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.Byte", "System.Int16", "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.Int16", "System.Int32", "System.Int64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.Int32", "System.Int64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.Int64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.UInt64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.Char", "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single", "System.Double", "System.Decimal" },
			new string[] { "System.Single", "System.Double" }
		};

		/// <summary>
		/// A type reference is replaced by what the resolver returns for it; any other element is
		/// taken as already being a type.
		/// </summary>
		static IElement ToType(ISourceTreeResolver resolver, IElement element) {
			if (element is ITypeReferenceExpression)
				return resolver.ResolveType((ITypeReferenceExpression)element);
			return element;
		}
		static string GetName(IElement type) {
			if (type == null)
				return null;
			string name = type.FullName;
			// When PrimitiveTypeUtils maps the name to a full type name, that name is used
			// instead, so that names it maps to one full name compare equal.
			string primitive = PrimitiveTypeUtils.GetFullTypeName(name);
			return primitive != null ? primitive : name;
		}
		/// <summary>
		/// Both elements (types or type references) stand for the same type.
		/// </summary>
		public static bool TypesAreEqual(ISourceTreeResolver resolver, IElement first, IElement second) {
			// Without a resolver, references can't be turned into types, so nothing is equal.
			if (resolver == null)
				return false;
			first = ToType(resolver, first);
			second = ToType(resolver, second);
			// A side that fails to resolve matches nothing, not even another unresolved side.
			if (first == null || second == null)
				return false;
			if (first == second)
				return true;
			// Two distinct elements count as equal when their normalized full names match.
			return GetName(first) == GetName(second);
		}
		/// <summary>
		/// This overload has no argument, so the integer literal rule never applies.
		/// </summary>
		public static bool HasConversion(ISourceTreeResolver resolver, IElement from, IElement to, TypeConversionMode mode) {
			return HasConversion(resolver, from, to, null, mode);
		}
		/// <summary>
		/// An identity, numeric widening, reference (to a base type or to object) conversion, or, in
		/// an explicit mode, a narrowing numeric or downcast conversion. An integer literal also
		/// converts to any integer type its value fits.
		/// </summary>
		public static bool HasConversion(ISourceTreeResolver resolver, IElement from, IElement to, IExpression argument, TypeConversionMode mode) {
			if (resolver == null)
				return false;
			from = ToType(resolver, from);
			to = ToType(resolver, to);
			if (from == null || to == null)
				return false;
			string fromName = GetName(from);
			string toName = GetName(to);
			// Identity holds in every mode, Identity mode included.
			if (from == to || fromName == toName)
				return true;
			// Identity mode allows no further conversion.
			if (mode == TypeConversionMode.Identity)
				return false;
			if (toName == "System.Object")
				return true;
			// When the target is a type parameter, only its constraints are checked, and none of
			// the later rules are tried for it.
			ITypeElement typeParameter = to as ITypeElement;
			if (typeParameter != null && typeParameter.IsTypeParameter)
				return SatisfiesConstraints(resolver, from, typeParameter, mode);
			// For example, System.Int16 to System.Double passes because the row starting with
			// System.Int16 lists System.Double. System.Double to System.Single fails because no
			// row starts with System.Double.
			if (IsNumericWidening(fromName, toName))
				return true;
			IPrimitiveExpression literal = argument as IPrimitiveExpression;
			// Both types must be integer types and the literal's value must fit the target. For
			// example, a literal 200 typed System.Int32 passes to System.Byte when FitsInto
			// accepts 200 for System.Byte.
			if (literal != null && literal.Value != null && PrimitiveTypeUtils.IsIntegerType(fromName) && PrimitiveTypeUtils.IsIntegerType(toName)
				&& PrimitiveTypeUtils.FitsInto(literal.Value, toName))
				return true;
			ITypeElement fromType = from as ITypeElement;
			ITypeElement toType = to as ITypeElement;
			// This is the reference conversion from a type to one of its ancestors.
			if (fromType != null && toType != null && DerivesFrom(resolver, fromType, toType))
				return true;
			// The explicit modes also allow the widening table read backwards, any pair of numeric
			// types, and a downcast from an ancestor to a type derived from it.
			if (mode == TypeConversionMode.ImplicitOrExplicitConversion || mode == TypeConversionMode.ImplicitAndExplicitConversion) {
				if (IsNumericWidening(toName, fromName) || (PrimitiveTypeUtils.IsNumericType(fromName) && PrimitiveTypeUtils.IsNumericType(toName)))
					return true;
				if (fromType != null && toType != null && DerivesFrom(resolver, toType, fromType))
					return true;
			}
			// Unrelated types, and narrowing in an implicit mode, end here.
			return false;
		}
		/// <summary>
		/// A type parameter not yet bound to a type argument takes any type that converts to each
		/// of its constraint types.
		/// </summary>
		static bool SatisfiesConstraints(ISourceTreeResolver resolver, IElement from, ITypeElement typeParameter, TypeConversionMode mode) {
			// The primary constraint is checked first and then each secondary one, and the first
			// failure decides. A type parameter without constraints accepts every type.
			if (typeParameter.PrimaryAncestor != null && !HasConversion(resolver, from, typeParameter.PrimaryAncestor, mode))
				return false;
			ITypeReferenceExpressionCollection others = typeParameter.SecondaryAncestors;
			if (others != null)
				foreach (ITypeReferenceExpression constraint in others)
					if (!HasConversion(resolver, from, constraint, mode))
						return false;
			return true;
		}
		/// <summary>
		/// Only a row's first entry is a source, and its targets start at index 1. So a name never
		/// widens to itself here; identity is handled earlier.
		/// </summary>
		static bool IsNumericWidening(string from, string to) {
			foreach (string[] row in s_NumericConversions)
				if (row[0] == from)
					for (int i = 1; i < row.Length; i++)
						if (row[i] == to)
							return true;
			return false;
		}
		/// <summary>
		/// A SourceTreeResolver routes the check through TypeElementHelper; any other resolver
		/// falls back to the type's own DescendsFrom.
		/// </summary>
		static bool DerivesFrom(ISourceTreeResolver resolver, ITypeElement type, ITypeElement ancestor) {
			SourceTreeResolver sourceResolver = resolver as SourceTreeResolver;
			if (sourceResolver == null)
				return type.DescendsFrom(ancestor);
			return TypeElementHelper.DescendsFrom(sourceResolver, type, ancestor);
		}
	}
}

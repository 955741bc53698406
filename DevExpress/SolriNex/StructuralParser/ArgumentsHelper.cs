/*
 * Static helpers that match call arguments to parameters and decide whether an argument's type can
 * convert to a parameter's type. An argument is found by position or through a name initializer.
 * Parameter types are resolved through an ISourceTreeResolver with assembly search switched on for
 * the call, and can be memoized in a Hashtable the caller owns. When the resolver's type for an
 * argument gives no conversion, HasParamConversion builds a set of candidate primitive types from
 * the argument's constant value. Literals, const fields or locals, and unary or binary arithmetic
 * over them are folded to decimal or double values, and the expression is then resolved as each
 * primitive type the value may take. CompareElementTypes orders two types by identity and implicit
 * conversion, and the type-parameter helpers walk type references to see whether they name a
 * generic's type parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Every member is static, and the private constructor keeps the class from being instantiated.
    /// </summary>
    public sealed class ArgumentsHelper
    {
        private ArgumentsHelper()
        {
        }

        #region Private Members

        /// <summary>
        /// Scans the arguments in order and returns the first one, after optional direction
        /// stripping, that is an attribute variable initializer whose left side is an element
        /// reference matching name under LiteModelUtils.NamesMatch. The whole initializer is
        /// returned, not its right side. A null or empty name, or a null collection, gives null.
        /// </summary>
        private static IExpression FindArgumentByName(string name, IExpressionCollection arguments, bool stripDirection)
        {
            if (name == null || name == string.Empty || arguments == null) return null;

            for (int i = 0; i < arguments.Count; ++i)
            {
                IExpression arg = GetArgumentExpression(arguments[i], stripDirection);
                // Positional arguments are skipped here; only name initializers can match.
                if (arg != null && arg is IAttributeVariableInitializer)
                {
                    IAttributeVariableInitializer attribute = arg as IAttributeVariableInitializer;
                    if (attribute.LeftSide != null && attribute.LeftSide is IElementReferenceExpression)
                    {
                        IElementReferenceExpression leftSide = attribute.LeftSide as IElementReferenceExpression;
                        if (LiteModelUtils.NamesMatch(leftSide, name))
                            return arg;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// With stripDirection set, an IArgumentDirectionExpression is unwrapped to the expression
        /// it carries, so callers see the passed value itself. Other expressions are returned
        /// unchanged, and null stays null.
        /// </summary>
        private static IExpression GetArgumentExpression(IExpression argument, bool stripDirection)
        {
            if (argument == null) return null;

            if (stripDirection && argument is IArgumentDirectionExpression)
                return ((IArgumentDirectionExpression)argument).Expression;

            return argument;
        }

        /// <summary>
        /// Resolves a parameter's type with the resolver's SearchInAssemblies option forced on. For
        /// a params parameter whose type reference is an array type, the reference's BaseType is
        /// resolved instead of the array, so each argument in the params list is matched against
        /// that type. A null resolver, or a params parameter without a type reference, gives null.
        /// </summary>
        private static IElement ResolveElementType(ISourceTreeResolver resolver, IParameterElement param)
        {
            if (resolver == null) return null;

            bool searchInAssemblies = resolver.Options.SearchInAssemblies;
            // The caller's value was saved just above, so the option can be put back in the
            // finally block even if resolution throws.
            resolver.Options.SearchInAssemblies = true;
            try 
            {
                if (param.IsParamArray)
                {
                    ITypeReferenceExpression type = param.Type;
                    if (type == null) return null;

                    if (type.IsArrayType) type = type.BaseType;

                    return resolver.ResolveType(type);
                }

                return resolver.ResolveElementType(param);
            }
            finally
            {
                // Restores the shared resolver's option, so later callers see the same setting as
                // before this call.
                resolver.Options.SearchInAssemblies = searchInAssemblies;
            }
        }

        // helper function for conversion checker with types cache table
        private static IElement ResolveElementType(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement param)
        {
            // With no cache this is plain resolution. The cache maps each parameter to its
            // resolved type, including null results. Because ContainsKey is tested rather than a
            // null value, a parameter that could not be resolved is not resolved again.
            if (typesCache == null) return ResolveElementType(resolver, param);

            IElement elementType = null;

            if (typesCache.ContainsKey(param))
            {
                elementType = typesCache[param] as IElement;
            }
            else
            {
                elementType = ResolveElementType(resolver, param);
                // ContainsKey was checked first, so Hashtable.Add does not meet a duplicate key
                // here.
                typesCache.Add(param, elementType);
            }

            return elementType;
        }

        /// <summary>
        /// True as soon as any type argument in the collection uses a type parameter of generic. An
        /// empty collection gives false.
        /// </summary>
        private static bool UsesTypeParameters(IGenericElement generic, ITypeReferenceExpressionCollection types)
        {
            foreach (ITypeReferenceExpression reference in types)
            {
                if (reference.UsesTypeParameters(generic))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Matches by plain string equality against the generic's declared type parameter names. A
        /// null or non-generic element has none, so the result is false.
        /// </summary>
        private static bool ContainsTypeParameter(IGenericElement generic, string name)
        {
            if (generic == null || !generic.IsGeneric) return false;

            foreach (ITypeParameter param in generic.TypeParameters)
            {
                if (param.Name == name)
                    return true;
            }

            return false;
        }

        // GetTypeBinaryExpression finds the left side types of collections
        // which are contained in the right side types.
        private static List<PrimitiveType> GetTypeBinaryExpression(BinaryOperatorType binaryOperator, List<PrimitiveType> leftSideTypes, List<PrimitiveType> rightSideTypes)
        {
            List<PrimitiveType> resTypes = new List<PrimitiveType>();

            // Arithmetic operators keep the intersection of both candidate lists, in left-side
            // order. Bitwise operators keep the intersection without double, float and decimal.
            // Shifts need Int32 among the right-side candidates and then keep whichever of int,
            // uint, long and ulong the left side allows. Any other operator gives an empty list.
            // Example: left [Int32, Int64, Double] and right [Int64, Double] give [Int64, Double]
            // for Add but only [Int64] for BitwiseOr.
            switch (binaryOperator)
            {
                case BinaryOperatorType.Add:
                case BinaryOperatorType.Subtract:
                case BinaryOperatorType.Multiply:
                case BinaryOperatorType.Divide:
                case BinaryOperatorType.Modulus:
                    foreach (PrimitiveType type in leftSideTypes)
                        if (rightSideTypes.Contains(type))
                            resTypes.Add(type);
                    break;

                case BinaryOperatorType.BitwiseAnd:
                case BinaryOperatorType.BitwiseOr:
                case BinaryOperatorType.ExclusiveOr:
                    foreach (PrimitiveType type in leftSideTypes)
                        if (rightSideTypes.Contains(type))
                            resTypes.Add(type);
                    // C# defines no &, | or ^ on float, double or decimal, so those candidates are
                    // dropped from the result.
                    if (resTypes.Contains(PrimitiveType.Double))
						resTypes.Remove(PrimitiveType.Double);
					if (resTypes.Contains(PrimitiveType.Single))
						resTypes.Remove(PrimitiveType.Single);
					if (resTypes.Contains(PrimitiveType.Decimal))
						resTypes.Remove(PrimitiveType.Decimal);
                    break;

                case BinaryOperatorType.ShiftLeft:
                case BinaryOperatorType.ShiftRight:
                    // C# shift operators take an int count and are predefined only for int, uint,
                    // long and ulong left operands, so other candidates cannot appear.
                    if (rightSideTypes.Contains(PrimitiveType.Int32))
                    {
                        if (leftSideTypes.Contains(PrimitiveType.Int32))
                            resTypes.Add(PrimitiveType.Int32);
                        if (leftSideTypes.Contains(PrimitiveType.UInt32))
                            resTypes.Add(PrimitiveType.UInt32);
                        if (leftSideTypes.Contains(PrimitiveType.Int64))
                            resTypes.Add(PrimitiveType.Int64);
                        if (leftSideTypes.Contains(PrimitiveType.UInt64))
                            resTypes.Add(PrimitiveType.UInt64);
                    }
                    break;
            }

            return resTypes;
        }

        /// <summary>
        /// Folds a binary operator over two constant operands. Both operands must be decimal or
        /// both double; a mixed pair or any other type gives null. Decimal operands take the
        /// integer path: arithmetic stays decimal and division is truncated toward zero, so 7 / 2
        /// gives 3 and -7 / 2 gives -3, as integer division does. Double operands use plain double
        /// arithmetic. A zero decimal divisor in Divide or Modulus throws DivideByZeroException,
        /// while double gives infinity or NaN.
        /// </summary>
        private static object GetResultBinaryExpression(BinaryOperatorType binaryOperator, object leftValue, object rightValue)
        {
            bool valueIsDecimal = false;
            bool valueIsLong = false;
            bool valueIsULong = false;
            bool rightValueIsPowerInt = false;

            decimal leftDecimalValue = 0;
            decimal rightDecimalValue = 0;
            double leftDoubleValue = 0;
            double rightDoubleValue = 0;
            long leftLongValue = 0;
            long rightLongValue = 0;
            ulong leftULongValue = 0;
            ulong rightULongValue = 0;
            int rightPowerIntValue = 0;

            if (leftValue is decimal && rightValue is decimal)
            {
                valueIsDecimal = true;

                leftDecimalValue = (decimal)leftValue;
                rightDecimalValue = (decimal)rightValue;
            }
            else if (leftValue is double && rightValue is double)
            {
                leftDoubleValue = (double)leftValue;
                rightDoubleValue = (double)rightValue;
            }
            else
            {
                return null;
            }

            // Both decimals that pass PrimitiveTypeUtils.IsLong are also held as long for the
            // bitwise and shift cases. Non-negative pairs can also set the ulong flag, and where
            // both flags are set the long branch is taken.
            if (valueIsDecimal && 
                PrimitiveTypeUtils.IsLong(leftDecimalValue) && PrimitiveTypeUtils.IsLong(rightDecimalValue))
            {
                valueIsLong = true;
                leftLongValue = (long)leftDecimalValue;
                rightLongValue = (long)rightDecimalValue;
            }

			// The ulong copy is what lets bitwise and shift operators fold values that pass
			// IsULong but not IsLong.
			if (valueIsDecimal &&
                PrimitiveTypeUtils.IsULong(leftDecimalValue) && PrimitiveTypeUtils.IsULong(rightDecimalValue))
			{
				valueIsULong = true;
				leftULongValue = (ulong)leftDecimalValue;
				rightULongValue = (ulong)rightDecimalValue;
			}

            // The shift count is taken only when the right value also passes IsInt. Without it,
            // both shift cases return null.
            if (valueIsLong || valueIsULong)
            {
                if (PrimitiveTypeUtils.IsInt(rightDecimalValue))
                {
                    rightValueIsPowerInt = true;
                    rightPowerIntValue = (int)rightDecimalValue;
                }
            }

            // Bitwise results are turned back into decimal so they can be folded further. Shift
            // results stay long or ulong, so 1 << 3 from decimal operands gives the long 8. Double
            // operands reach the bitwise and shift cases with both flags false, so those cases
            // give null.
            switch (binaryOperator)
            {
                case BinaryOperatorType.Add:
                    if (valueIsDecimal)
                        return leftDecimalValue + rightDecimalValue;
                    else
                        return leftDoubleValue + rightDoubleValue;

                case BinaryOperatorType.Subtract:
                    if (valueIsDecimal)
                        return leftDecimalValue - rightDecimalValue;
                    else
                        return leftDoubleValue - rightDoubleValue;

                case BinaryOperatorType.Multiply:
                    if (valueIsDecimal)
                        return leftDecimalValue * rightDecimalValue;
                    else
                        return leftDoubleValue * rightDoubleValue;

                case BinaryOperatorType.Divide:
                    if (valueIsDecimal)
                        return decimal.Truncate(leftDecimalValue / rightDecimalValue);
                    else
                        return leftDoubleValue / rightDoubleValue;

                case BinaryOperatorType.Modulus:
                    if (valueIsDecimal)
                        return leftDecimalValue % rightDecimalValue;
                    else
                        return leftDoubleValue % rightDoubleValue;

                case BinaryOperatorType.BitwiseAnd:
                    if (valueIsLong)
                        return (decimal)(leftLongValue & rightLongValue);
                    else if (valueIsULong)
                        return (decimal)(leftULongValue & rightULongValue);
                    else
                        return null;

                case BinaryOperatorType.BitwiseOr:
                    if (valueIsLong)
                        return (decimal)(leftLongValue | rightLongValue);
                    else if (valueIsULong)
                        return (decimal)(leftULongValue | rightULongValue);
                    else
                        return null;

                case BinaryOperatorType.ExclusiveOr:
                    if (valueIsLong)
                        return (decimal)(leftLongValue ^ rightLongValue);
                    else if (valueIsULong)
                        return (decimal)(leftULongValue ^ rightULongValue);
                    else
                        return null;

                case BinaryOperatorType.ShiftRight:
                    if (!rightValueIsPowerInt || (!valueIsLong && !valueIsULong))
                        return null;
                    else if (valueIsLong)
                        return (leftLongValue >> rightPowerIntValue);
                    else
                        return (leftULongValue >> rightPowerIntValue);

                case BinaryOperatorType.ShiftLeft:
                    if (!rightValueIsPowerInt || (!valueIsLong && !valueIsULong))
                        return null;
                    else if (valueIsLong)
                        return (leftLongValue << rightPowerIntValue);
                    else
                        return (leftULongValue << rightPowerIntValue);
                default:
                    return null;
            }
        }

        private static IPrimitiveExpression ReplaceBinaryOperatorForPrimitive(IExpression expression)
        {
            if (expression is IPrimitiveExpression)
                return (IPrimitiveExpression)expression;

            if (expression is IBinaryOperatorExpression)
            {
                IBinaryOperatorExpression binaryOperatorExpression = (IBinaryOperatorExpression)expression;
                IPrimitiveExpression leftPrimitiveExpression = ReplaceBinaryOperatorForPrimitive(binaryOperatorExpression.LeftSide);
                IPrimitiveExpression rightPrimitiveExpression = ReplaceBinaryOperatorForPrimitive(binaryOperatorExpression.RightSide);
                if (leftPrimitiveExpression == null || rightPrimitiveExpression == null)
                    return null;

                object resValue = GetResultBinaryExpression(binaryOperatorExpression.BinaryOperator, leftPrimitiveExpression.Value, rightPrimitiveExpression.Value);
                return new LitePrimitiveExpression(resValue);
            }

            return null;
        }

        /// <summary>
        /// Returns the primitive types an expression may have inside arithmetic. A binary node
        /// recurses into both sides and combines the two lists with GetTypeBinaryExpression. A
        /// literal uses the candidates for its value. Anything else is resolved, and its type's
        /// full name is mapped to a primitive type before candidates are requested. A missing
        /// operand, a null expression or an unresolved type gives an empty list.
        /// </summary>
        private static List<PrimitiveType> GetPartBinaryExpressionType(ISourceTreeResolver resolver, IExpression expression)
        {
            List<PrimitiveType> types = new List<PrimitiveType>();

            if (expression is IBinaryOperatorExpression)
            {
                IBinaryOperatorExpression binaryOperatorExpression = (IBinaryOperatorExpression)expression;
                IExpression left = binaryOperatorExpression.LeftSide;
                IExpression right = binaryOperatorExpression.RightSide;
                if (left == null || right == null)
                    return types;

                List<PrimitiveType> leftTypes = GetPartBinaryExpressionType(resolver, left);
                List<PrimitiveType> rightTypes = GetPartBinaryExpressionType(resolver, right);
                if (leftTypes == null || rightTypes == null)
                    return types;

                return GetTypeBinaryExpression(binaryOperatorExpression.BinaryOperator, leftTypes, rightTypes);
            }
            else if (expression is IPrimitiveExpression)
            {
                types = PrimitiveTypeUtils.GetBinaryOperatorPossibleTypes(((IPrimitiveExpression)expression).Value);
            }
            else
            {
                if (expression == null)
                    return types;

                IElement exprType = resolver.ResolveExpression(expression);
                if (exprType == null)
                    return types;

                PrimitiveType primType = PrimitiveTypeUtils.ToPrimitiveType(exprType.FullName);
                types = PrimitiveTypeUtils.GetBinaryOperatorPossibleTypes(primType);
            }

            return types;
        }

        /// <summary>
        /// True when the expression is built only from literals, unary and binary operators, and
        /// references whose first declaration is a const with an initializer that itself meets this
        /// test. These are the shapes GetConstValue walks. A null, a non-const reference or any
        /// other node gives false.
        /// </summary>
        private static bool IsOnlyWithPrimitiveBinaryExpression(ISourceTreeResolver resolver, IExpression expression)
        {
            if (expression == null)
                return false;
            else if (expression is IPrimitiveExpression)
                return true;
            else if (expression is IBinaryOperatorExpression)
            {
                IBinaryOperatorExpression binaryOperatorExpression = (IBinaryOperatorExpression)expression;
                return IsOnlyWithPrimitiveBinaryExpression(resolver, binaryOperatorExpression.LeftSide) &&
                    IsOnlyWithPrimitiveBinaryExpression(resolver, binaryOperatorExpression.RightSide);
            }
            else if (expression is IUnaryOperatorExpression)
            {
                return IsOnlyWithPrimitiveBinaryExpression(resolver, ((IUnaryOperatorExpression)expression).Expression);
            }
            else if (expression is IElementReferenceExpression)
            {
                IExpression initExpression = GetConstInitializationExpression(resolver, expression);
                if (initExpression != null)
                    return IsOnlyWithPrimitiveBinaryExpression(resolver, initExpression);
            }

            return false;
        }

        /// <summary>
        /// Evaluates an expression to a constant object. It follows const references to their
        /// initializers, applies unary minus or plus, and folds binary operators with
        /// GetResultBinaryExpression. Example: with const K = 4 and decimal literals, -K + 1 folds
        /// -4 and 1 to -3. An unknown unary operator, an unfoldable operand or any other node gives
        /// null.
        /// </summary>
        private static object GetConstValue(ISourceTreeResolver resolver, IExpression expression)
        {
            if (expression is IPrimitiveExpression)
            {
                return ((IPrimitiveExpression)expression).Value;
            }
            else if (expression is IElementReferenceExpression)
            {
                IExpression initExpression = GetConstInitializationExpression(resolver, expression);
                if (initExpression == null)
                    return null;

                return GetConstValue(resolver, initExpression);
            }
            else if (expression is IUnaryOperatorExpression)
            {
                IUnaryOperatorExpression uOperatorExpression = (IUnaryOperatorExpression)expression;
                object uOperatorConstValue = GetConstValue(resolver, uOperatorExpression.Expression);
                if (uOperatorConstValue != null)
                {
                    switch (uOperatorExpression.UnaryOperator)
                    {
                        // A decimal or double is negated. For any other value type the case breaks
                        // out of the switch and the method ends in null.
                        case UnaryOperatorType.UnaryNegation:
                            {
                                if (uOperatorConstValue is decimal)
                                    return -(decimal)uOperatorConstValue;
                                else if (uOperatorConstValue is double)
                                    return -(double)uOperatorConstValue;
                            }
                            break;

                        case UnaryOperatorType.UnaryPlus:
                            return uOperatorConstValue;

                        default:
                            return null;
                    }
                }
            }
            else if (expression is IBinaryOperatorExpression)
            {
                IBinaryOperatorExpression binaryExpression = (IBinaryOperatorExpression)expression;
                object leftExprValue = GetConstValue(resolver, binaryExpression.LeftSide);
                object rightExprValue = GetConstValue(resolver, binaryExpression.RightSide);
                if (leftExprValue != null && rightExprValue != null)
                {
                    return GetResultBinaryExpression(binaryExpression.BinaryOperator, leftExprValue, rightExprValue);
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the reference's first declaration and returns its initializer only if that
        /// declaration is a LiteConstFieldElement or a const local declaration. Non-const
        /// variables, other declarations and unresolved references give null, so only const
        /// initializers are ever folded.
        /// </summary>
        private static IExpression GetConstInitializationExpression(ISourceTreeResolver resolver, IExpression reference)
        {
            if (reference == null)
                return null;

            IElement element = resolver.FindFirstDeclaration(reference);
            if (element == null)
                return null;

            if (element is LiteConstFieldElement)
                return ((LiteConstFieldElement)element).Expression;
            else if (element is IVariableDeclarationStatement)
            {
                IVariableDeclarationStatement varDeclarationStatement = (IVariableDeclarationStatement)element;
                if (varDeclarationStatement.IsConst)
                    return varDeclarationStatement.Expression;
            }

            return null;
        }


        // Until for argument type resolution .Net build-in argument resolution is used
        // This function can get the argument type free of many problems
        // (for constants such as 1, 2.25 in resolver there is no explicit or implicit conversion)
        private static IElementCollection GetMinimumArgumentTypesForPrimitive(ISourceTreeResolver resolver, IPrimitiveExpression primitiveExpression)
        {
            // A null resolver or literal gives an empty collection. Otherwise the literal is
            // resolved once as each primitive type PrimitiveTypeUtils lists for its value, and
            // types the resolver cannot produce are skipped. One literal can therefore contribute
            // several candidates, and HasParamConversion tries each of them in turn.
            IElementCollection argTypes = new IElementCollection();
            if (resolver == null || primitiveExpression == null)
                return argTypes;

            List<PrimitiveType> types = PrimitiveTypeUtils.GetPrimitiveTypes(primitiveExpression.Value);
            if (types == null || types.Count == 0)
                return argTypes;

            IElement argType;
            foreach (PrimitiveType primitiveType in types)
            {
                argType = resolver.Resolve(primitiveExpression, primitiveType);
                if (argType != null)
                    argTypes.Add(argType);
            }

            return argTypes;
        }

        // Some constants should be considered as primitives
        private static IElementCollection GetMinimumArgumentTypesForReference(ISourceTreeResolver resolver, IElementReferenceExpression referenceExpression, IElement type)
        {
            // Only references whose resolved type is int or long get candidates. An int const is
            // rewrapped as a literal of its value and handled exactly like a literal argument. A
            // long const keeps its long type and also gets ulong when its value lies in
            // 0..ulong.MaxValue; const long L = 5 yields long and ulong, but -5 yields only long.
            // Non-const references and non-decimal values add nothing.
            IElementCollection argTypes = new IElementCollection();
            if (resolver == null || referenceExpression == null || type == null)
                return argTypes;

            PrimitiveType refPrimitiveType = PrimitiveTypeUtils.ToPrimitiveType(type.FullName);
            if (refPrimitiveType != PrimitiveType.Int32 && refPrimitiveType != PrimitiveType.Int64)
                return argTypes;

            IExpression initExpression = GetConstInitializationExpression(resolver, referenceExpression);
            if (initExpression == null)
                return argTypes;

            object constValue = GetConstValue(resolver, initExpression);
            if (constValue == null || !(constValue is decimal))
                return argTypes;

            if (refPrimitiveType == PrimitiveType.Int32)
            {
                LitePrimitiveExpression primitiveExpression = new LitePrimitiveExpression(constValue);
                argTypes.AddRange(GetMinimumArgumentTypesForPrimitive(resolver, primitiveExpression));
            }
            else if (refPrimitiveType == PrimitiveType.Int64)
            {
                argTypes.Add(resolver.Resolve(referenceExpression, refPrimitiveType));

                decimal constDecimalValue = (decimal)constValue;
                if (constDecimalValue >= 0 && constDecimalValue <= ulong.MaxValue)
                    argTypes.Add(resolver.Resolve(referenceExpression, PrimitiveType.UInt64));
            }

            return argTypes;
        }

        /// <summary>
        /// If the whole tree is literals and consts, it is folded and treated as a literal of the
        /// result, so 2 * K with const K = 3 is handled as 6; a fold that gives null yields no
        /// candidates. Otherwise the candidate primitive types of its parts are combined and the
        /// expression is resolved as each of them.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForBinary(ISourceTreeResolver resolver, IBinaryOperatorExpression binaryExpression)
        {
            IElementCollection argTypes = new IElementCollection();
            if (resolver == null || binaryExpression == null)
                return argTypes;

            if (IsOnlyWithPrimitiveBinaryExpression(resolver, binaryExpression))
            {
                object resultValue = GetConstValue(resolver, binaryExpression);
                if (resultValue == null)
                    return argTypes;

                LitePrimitiveExpression primitiveExpression = new LitePrimitiveExpression(resultValue);
                return GetMinimumArgumentTypesForPrimitive(resolver, primitiveExpression);
            }
            else
            {
                List<PrimitiveType> partExpressionTypes = GetPartBinaryExpressionType(resolver, binaryExpression);
                foreach (PrimitiveType primitiveType in partExpressionTypes)
                {
                    argTypes.Add(resolver.Resolve(binaryExpression, primitiveType));
                }
            }

            return argTypes;
        }

        /// <summary>
        /// Folds the unary expression to a constant, such as -5 or -K for a const K, and treats the
        /// result like a literal. If nothing can be folded, there are no candidates.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypesForUnary(ISourceTreeResolver resolver, IUnaryOperatorExpression unaryExpression)
        {
            IElementCollection argTypes = new IElementCollection();
            if (resolver == null || unaryExpression == null)
                return argTypes;

            object resValue = GetConstValue(resolver, unaryExpression);
            if (resValue == null)
                return argTypes;

            LitePrimitiveExpression primitiveExpression = new LitePrimitiveExpression(resValue);
            argTypes.AddRange(GetMinimumArgumentTypesForPrimitive(resolver, primitiveExpression));

            return argTypes;
        }

        /// <summary>
        /// Dispatches on the argument's node kind to the matching helper, and argumentType is used
        /// only for references. Other node kinds get an empty collection, and a null resolver or
        /// argument gives null; HasParamConversion treats both as no extra candidates.
        /// </summary>
        private static IElementCollection GetMinimumArgumentTypes(ISourceTreeResolver resolver, IExpression argument, IElement argumentType)
        {
            if (resolver == null || argument == null)
                return null;

            IElementCollection argTypes = new IElementCollection();

            if (argument is IPrimitiveExpression)
                return GetMinimumArgumentTypesForPrimitive(resolver, (IPrimitiveExpression)argument);
            else if (argument is IElementReferenceExpression)
                return GetMinimumArgumentTypesForReference(resolver, (IElementReferenceExpression)argument, argumentType);
            else if (argument is IBinaryOperatorExpression)
                return GetMinimumArgumentTypesForBinary(resolver, (IBinaryOperatorExpression)argument);
            else if (argument is IUnaryOperatorExpression)
                return GetMinimumArgumentTypesForUnary(resolver, (IUnaryOperatorExpression)argument);

            return argTypes;
        }

        #endregion

        /// <summary>
        /// Uses ordinary expression resolution only, without method-group lookup.
        /// </summary>
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression)
        {
            return ResolveExpression(resolver, expression, false);
        }

        /// <summary>
        /// With resolveMethodGroup set, method-group resolution is tried first, and ordinary
        /// resolution is used when it yields null. Without the flag, only ordinary resolution runs.
        /// A null resolver or expression gives null.
        /// </summary>
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression, bool resolveMethodGroup)
        {
            if (resolver == null || expression == null) return null;

            if (!resolveMethodGroup)
                return resolver.ResolveExpression(expression);

            IElement result = resolver.ResolveMethodGroup(expression);
            if (result != null) return result;

            return resolver.ResolveExpression(expression);
        }

        /// <summary>
        /// By default anonymous methods and lambdas are resolved, but method groups are not.
        /// </summary>
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments)
        {
            return ResolveArgumentTypes(resolver, arguments, true);
        }

        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda)
        {
            return ResolveArgumentTypes(resolver, arguments, resolveLambda, false);
        }

        /// <summary>
        /// Maps each argument expression to its resolved type. When resolveLambda is false, an
        /// anonymous method is stored with a null value, so its key is present but has no type. Any
        /// other argument whose type cannot be resolved gets no entry at all, so callers must tell
        /// ContainsKey apart from a null value.
        /// </summary>
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda, bool resolveMethodGroup)
        {
            Hashtable resolvedTypes = new Hashtable();

            if (arguments == null || arguments.Count == 0)
                return resolvedTypes;

            int count = arguments.Count;
            for (int i = 0; i < count; ++i)
            {
                IExpression arg = arguments[i];
                if (arg is IAnonymousMethodExpression && !resolveLambda)
                {
                    resolvedTypes.Add(arg, null);
                    continue;
                }

                IElement type = ResolveExpression(resolver, arg, resolveMethodGroup);
                if (type != null)
                    resolvedTypes.Add(arg, type);
            }

            return resolvedTypes;
        }

        /// <summary>
        /// Asks the reference for a parent of kind MethodCall or MethodCallExpression and returns
        /// that call's argument collection. If no parent is found, or it is of neither call
        /// interface, the result is null.
        /// </summary>
        public static IExpressionCollection GetArguments(IMethodReferenceExpression expression)
        {
            if (expression == null)
                return null;

            IElement parent = expression.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression);
            if (parent == null)
                return null;

            if (parent is IMethodCallStatement)
            {
                return ((IMethodCallStatement)parent).Arguments;
            }
            else if (parent is IMethodCallExpression)
            {
                return ((IMethodCallExpression)parent).Arguments;
            }

            return null;
        }

        /// <summary>
        /// Direction wrappers are stripped by default, so ref and out arguments come back as their
        /// inner expressions.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName)
        {
            return GetArgument(arguments, paramNumber, paramName, true);
        }

        /// <summary>
        /// The parameter name used for the by-name lookup comes from
        /// LiteModelUtils.GetSignaturePart on the element.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, IElement element, bool stripDirection)
        {
            string paramName = LiteModelUtils.GetSignaturePart(element);
            return GetArgument(arguments, paramNumber, paramName, stripDirection);
        }

        /// <summary>
        /// The position is tried first, and a negative or out-of-range paramNumber skips it. If
        /// that slot gives nothing or holds a name initializer, the argument is searched by
        /// paramName instead. For arguments (1, b = 2) and parameter b at index 1, slot 1 holds the
        /// initializer, so the name search runs and returns b = 2 itself. A parameter c at index 1
        /// finds no match by name and gets null.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName, bool stripDirection)
        {
            if (arguments == null) return null;

            IExpression arg = null;

            // ByPosition
            if (paramNumber >= 0 && paramNumber < arguments.Count)
                arg = GetArgumentExpression(arguments[paramNumber], stripDirection);

            // ByName
            if (arg == null || arg is IAttributeVariableInitializer)
                arg = FindArgumentByName(paramName, arguments, stripDirection);

            return arg;
        }

        // For a conversion check the given types will be resolved.
        public static bool HasConversion(ISourceTreeResolver resolver, IParameterElement first, IParameterElement second, TypeConversionMode mode)
        {
            // Resolves both parameters' types, reducing a params array to its element type, and
            // passes them to TypeComparer in the order first, second.
            if (resolver == null || first == null || second == null) return false;

            IElement firstType = ResolveElementType(resolver, first);
            IElement secondType = ResolveElementType(resolver, second);

            return TypeComparer.HasConversion(resolver, firstType, secondType, mode);
        }

        public static bool HasConversion(ISourceTreeResolver resolver, IParameterElement parameter, IExpression expr, TypeConversionMode mode)
        {
            // The expression's type comes from ordinary resolution without method-group lookup,
            // and it is passed before the parameter type.
            if (resolver == null || parameter == null || expr == null) return false;

            IElement paramType = ResolveElementType(resolver, parameter);
            IElement exprType = ResolveExpression(resolver, expr);

            return TypeComparer.HasConversion(resolver, exprType, paramType, mode);
        }

        // Implicit conversion occurrence can be missed in case if
        // a builtin types are used for arguments, for example: i -> GetResult(12) instead of "GetResult(i)" to have conversion (long).
        // But for primitives which are int const or has initialization with int const
        // Analysis of expression type will permit avoid the problem. 
        // The consept is like for comparer we have argument, parameter and possible types for argument if we can.
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement argumentType, IExpression argument, TypeConversionMode mode)
        {
            // The resolver's type for the argument is tried first. Only if that gives no
            // conversion is the argument analysed: GetMinimumArgumentTypes builds candidate types
            // from constant folding, and the check succeeds if any candidate converts to the
            // parameter's type.
            if (resolver == null || parameter == null) return false;

            IElement paramType = ResolveElementType(resolver, parameter);

            if (TypeComparer.HasConversion(resolver, argumentType, paramType, argument, mode))
                return true;

            // Without an argument expression there is nothing to fold, so only the first check
            // counts.
            if (argument == null)
                return false;

            IElementCollection argTypes = GetMinimumArgumentTypes(resolver, argument, argumentType);
            if (argTypes == null || argTypes.Count == 0)
                return false;

            foreach (IElement argType in argTypes)
            {
                if (TypeComparer.HasConversion(resolver, argType, paramType, argument, mode))
                    return true;
            }

            return false;
        }

        // Sometime only conversion between this two types is required.
        // But in this case if parameter is ParamArray type will can be corrected for IElement
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement type, TypeConversionMode mode)
        {
            // Unlike the overload above, there is no fallback to folding: only the given type is
            // checked against the parameter's resolved type.
            if (resolver == null || parameter == null || type == null) return false;

            IElement paramType = ResolveElementType(resolver, parameter);
            return TypeComparer.HasConversion(resolver, type, paramType, mode);
        }

        /// <summary>
        /// Resolves both parameter types and orders them with CompareElementTypes. Any null input
        /// gives 0, the same result as equal types.
        /// </summary>
        public static int CompareTypes(ISourceTreeResolver resolver, IParameterElement firstParam, IParameterElement secondParam)
        {
            if (resolver == null || firstParam == null || secondParam == null) return 0;

            IElement first = ResolveElementType(resolver, firstParam);
            IElement second = ResolveElementType(resolver, secondParam);

            return CompareElementTypes(resolver, first, second);
        }

        // Compares two parameter types using types caching.
        public static int CompareTypes(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement firstParam, IParameterElement secondParam)
        {
            // Resolves each parameter through the cache, so a parameter compared again is not
            // resolved again. The cache is filled as a side effect and stays with the caller. A
            // null cache takes the uncached path.
            if (resolver == null || firstParam == null || secondParam == null) return 0;
            if (typesCache == null) return CompareTypes(resolver, firstParam, secondParam);

            IElement first = ResolveElementType(resolver, typesCache, firstParam);
            IElement second = ResolveElementType(resolver, typesCache, secondParam);

            return CompareElementTypes(resolver, first, second);
        }

        // Compares parameter and possible type.
        public static int CompareParameterType(ISourceTreeResolver resolver, IParameterElement firstParam, IElement secondType)
        {
            // Orders the same way as CompareTypes, but the second side is a type that has already
            // been resolved.
            if (resolver == null || firstParam == null || secondType == null) return 0;

            IElement first = ResolveElementType(resolver, firstParam);

            return CompareElementTypes(resolver, first, secondType);
        }

        /// <summary>
        /// Returns 0 when the types are the same, -1 when the first converts implicitly to the
        /// second, and 1 otherwise. Any null input gives 0. The result is not antisymmetric: when
        /// neither type converts to the other, both argument orders give 1.
        /// </summary>
        public static int CompareElementTypes(ISourceTreeResolver resolver, IElement firstType, IElement secondType)
        {
            if (resolver == null || firstType == null || secondType == null) return 0;
            if (firstType == null || secondType == null) return 0;

            IGenericElement firstGeneric = firstType as IGenericElement;
            IGenericElement secondGeneric = secondType as IGenericElement;
            // sameGeneric is true only when neither type is a generic element with IsGeneric set.
            // In that case equal full names alone count as the same type; otherwise
            // TypeComparer.TypesAreEqual must also agree, or the conversion check decides.
            bool sameGeneric = (firstGeneric == null || !firstGeneric.IsGeneric) && 
                (secondGeneric == null || !secondGeneric.IsGeneric);

            if (firstType.FullName == secondType.FullName)
                // FullName && IsGeneric are not sufficient. TypeParameters should be compared too
                if (sameGeneric || TypeComparer.TypesAreEqual(resolver, firstType, secondType))
                    return 0;

            if (TypeComparer.HasConversion(resolver, firstType, secondType, TypeConversionMode.Implicit))
                return -1;

            return 1;
        }

        // For constructed types sometimes we need to check type parameters recursively.
        public static bool UsesTypeParameters(ITypeReferenceExpression type, IGenericElement generic)
        {
            // Returns true if a generic reference has a type argument that uses generic's type
            // parameters, so List<T> is true for M<T> through its argument T. Otherwise it follows
            // BaseType down to the innermost reference and checks whether that reference's name is
            // one of generic's type parameters.
            if (type == null)
                return false;

            if (type.IsGeneric && UsesTypeParameters(generic, type.TypeArguments))
                return true;

            // Only last type can be returned
            if (type.BaseType == null)
                return ContainsTypeParameter(generic, type.Name);

            return UsesTypeParameters(type.BaseType, generic);
        }

        /// <summary>
        /// True only for a plain reference: one with a BaseType, type arguments or an element type
        /// is rejected before its name is matched against generic's type parameters. So for
        /// M&lt;T&gt;, T is a type parameter reference but List&lt;T&gt; is not.
        /// </summary>
        public static bool IsTypeParameter(ITypeReferenceExpression reference, IGenericElement generic)
        {
            if (generic == null || reference == null)
                return false;

            if (reference.BaseType != null)
                return false;

            if (reference.IsGeneric || reference.HasElementType)
                return false;

            return ContainsTypeParameter(generic, reference.Name);
        }
    }
}

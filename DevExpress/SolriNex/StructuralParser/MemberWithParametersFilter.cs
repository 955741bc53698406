/*
 * Narrows candidate members to those a call with the stored argument expressions can bind to.
 * Apply(IElementCollection) keeps members whose parameter count and directions fit, and stops
 * there when type checking is off. Otherwise it builds a MembersByArgumentTypesFilter from freshly
 * resolved argument types and filters with implicit conversions, falling back to explicit ones
 * only for a single survivor. Unless SkipOverloadResolution is set, survivors are sorted and cut
 * at the first covering pair, exact type matches are preferred, and more generic members are
 * dropped. The type filter and argument types are rebuilt on every collection call, and FullMatch
 * relies on them.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser {
	public class MemberWithParametersFilter : ElementFilterBase {
		ISourceTreeResolver _Resolver;
		IExpressionCollection _Arguments;
		/// <summary>
		/// Maps each argument expression to its resolved type element; it is refilled by
		/// CreateMemberArgumentTypeFilter on every Apply(IElementCollection) call.
		/// </summary>
		Hashtable _ArgumentTypes;
		ITypeReferenceExpressionCollection _TypeArguments;
		/// <summary>
		/// Built once in the constructor from the same argument list, and run first in every Apply
		/// call.
		/// </summary>
		IElementFilter _ParamsCountAndDirectionsFilter;
		/// <summary>
		/// When false, Apply returns right after the count-and-direction step, and no argument
		/// types are resolved.
		/// </summary>
		bool _CheckTypes;
		bool _SkipOverloadResolution;
		bool _CheckExtensionMethod;
		TypeConversionMode _Mode;
		/// <summary>
		/// Created in CreateMemberArgumentTypeFilter. FullMatch and both ApplyTypeFilter overloads
		/// dereference it, so they can only run after that method inside Apply.
		/// </summary>
		MembersByArgumentTypesFilter _Filter;

		/// <summary>
		/// The shorter constructors chain to the five-argument one. Their defaults are implicit
		/// conversion, type checking on and no type arguments.
		/// </summary>
		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments) : 
			this(resolver, arguments, TypeConversionMode.ImplicitConversion) { }
		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, bool checkTypes) : 
			this(resolver, arguments, TypeConversionMode.ImplicitConversion, checkTypes) { }
		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, TypeConversionMode mode) : 
			this(resolver, arguments, mode, true ) { }

		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, TypeConversionMode mode, bool checkTypes) : 
			this(resolver, arguments, null, mode, checkTypes ) { }

		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, ITypeReferenceExpressionCollection typeArguments, 
			TypeConversionMode mode, bool checkTypes) {
			// Only the resolver is required. A null argument list is accepted and is handled by
			// the individual steps.
			if(resolver == null)
				throw new ArgumentNullException("resolver");
			this._Resolver = resolver;
			this._Arguments = arguments;			
			this._TypeArguments = typeArguments;
			this._ParamsCountAndDirectionsFilter = new ParamsCountAndDirectionFilter(arguments);
			this._CheckTypes = checkTypes;
			this._Mode = mode;
		}

		/// <summary>
		/// Orders members for FilterCoveredMembers. Non-parameterized values sort first, then a
		/// null parameter list, then parameter types position by position through
		/// ArgumentsHelper.CompareTypes with a shared cache, and last the params-array spill count.
		/// </summary>
		class MemberWithParametersComparer : IComparer {
			Hashtable _TypesCache;
			ISourceTreeResolver _Resolver;
			int _ArgumentCount;

			public MemberWithParametersComparer(ISourceTreeResolver resolver, int argCount) {
				if(resolver == null)
					throw new ArgumentNullException("resolver");
				_Resolver = resolver;
				_TypesCache = new Hashtable();
				_ArgumentCount = argCount;
			}

			/// <summary>
			/// Counts the call arguments that a trailing params array absorbs. With three
			/// parameters ending in a params array and five arguments, the result is 5 - 2 = 3.
			/// With one argument, fewer than the two fixed ones, it is 0. It is also 0 when the
			/// last parameter is not a params array.
			/// </summary>
			int GetParamArrayArgsCount(IParameterElementCollection parameters, int argCount) {
				if (parameters == null || parameters.Count == 0)
					return 0;
				IParameterElement lastParameter = parameters[parameters.Count - 1];
				if(lastParameter == null)
					return 0;
				if(lastParameter.Direction != ArgumentDirection.ParamArray)
					return 0;
				if(argCount < parameters.Count - 1)
					return 0;
				return argCount- (parameters.Count - 1);
			}

			public int Compare(object x, object y) {
				IWithParameters xWith = x as IWithParameters;
				IWithParameters yWith = y as IWithParameters;
				if(xWith == null && yWith == null)
					return 0;
				if(xWith == null)
					return -1;
				if(yWith == null)
					return 1;
				IParameterElementCollection xSignature = xWith.Parameters;
				IParameterElementCollection ySignature = yWith.Parameters;
				// Two empty lists compare equal before the null checks, so only one-sided null
				// lists reach the -1 or 1 results.
				if(SignatureHelper.IsParameterListEmpty(xSignature) && 
					SignatureHelper.IsParameterListEmpty(ySignature))
					return 0;
				if(xSignature == null)
					return -1;
				if(ySignature == null)
					return 1;
				IParameterElement xParam = null;
				IParameterElement yParam = null;
				// The first position whose types compare unequal decides the order of the two
				// members.
				for(int i = Math.Max(xSignature.Count, ySignature.Count), j = 0; j < i; j++) {
					if(j <= xSignature.Count - 1)
						xParam = xSignature[j];
					if(j <= ySignature.Count - 1)
						yParam = ySignature[j];
					if(xParam == null && yParam == null)
						continue;
					if(xParam == null)
						return -1;
					if(yParam == null)
						return 1;
					int paramComparer = ArgumentsHelper.CompareTypes(_Resolver, _TypesCache, xParam, yParam);
					if(paramComparer != 0)
						return paramComparer;
				}
				// On a full tie, the member whose params array absorbs fewer arguments sorts
				// first; spill counts of 0 and 2 give a negative result.
				int xArrayCount = GetParamArrayArgsCount(xSignature, _ArgumentCount);
				int yArrayCount = GetParamArrayArgsCount(ySignature, _ArgumentCount);
				return Comparer.Default.Compare(xArrayCount, yArrayCount);
			}
		}

		/// <summary>
		/// True only when every parameter gets an argument, found by position or by signature name,
		/// whose resolved type has the same full name as the parameter's resolved type. A lambda or
		/// anonymous-method argument needs a conversion from _Filter that is not strict. Any
		/// unresolved type, missing argument, or null or empty argument list gives false.
		/// </summary>
		bool FullMatch(IWithParameters member, IExpressionCollection arguments, TypeConversionMode mode) {
			if(member == null || arguments == null || arguments.Count == 0)
				return false;
			IParameterElementCollection parameters = member.Parameters;
			if (SignatureHelper.IsParameterListEmpty(parameters))
				return arguments.Count == 0;
			for(int  i = parameters.Count, j = 0; j < i; j++) {
				IParameterElement parameter = parameters[j];
				string name = LiteModelUtils.GetSignaturePart(parameter);
				// The final false asks GetArgument not to be lenient, so a parameter with no
				// matching argument fails the whole match.
				IExpression argument = ArgumentsHelper.GetArgument(arguments, j, name, false);
				if(parameter == null || argument == null)
					return false;
				IAnonymousMethodExpression anonMethExp = argument as IAnonymousMethodExpression;
				if(anonMethExp != null) {
					bool hasStrictConversion;
					if(!_Filter.HasLambdaConversion(parameter, anonMethExp, mode, out hasStrictConversion))
						return false;
					if (hasStrictConversion)
						return false;
				}
				else {
					IElement parameterElement = _Resolver.ResolveElementType(parameter);
					if(parameterElement == null)
						return false;
					IElement argumentType = _Resolver.ResolveExpression(argument);
					if(argumentType == null)
						return false;
					if(parameterElement.FullName != argumentType.FullName)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Keeps the members that match fully, in their input order. It returns an empty
		/// collection, never null, for null or empty input.
		/// </summary>
		IElementCollection FindFullMatchMembers(IElementCollection members,  IExpressionCollection arguments, TypeConversionMode mode) {
			IElementCollection result = new IElementCollection();
			if(members == null || members.Count == 0 || arguments == null || arguments.Count == 0)
				return result;
			for(int i = 0; i < members.Count; i++) {
				IElement member = members[i];
				IWithParameters withParameters = member as IWithParameters;
				if(withParameters != null && FullMatch(withParameters, arguments, mode))
					if(member != null)
						result.Add(member);
			}
			return result;
		}

		/// <summary>
		/// True when, at every position of the longer list, the first member's parameter type
		/// equals the second's or implicitly converts to it, and at least one position needed a
		/// conversion. For example, (string) against (object) is covered if HasConversion reports
		/// string to object. Identical signatures, a missing parameter or a failed conversion give
		/// false.
		/// </summary>
		bool MemberIsCovered(IWithParameters firstMember, IWithParameters secondMember) {
			if(firstMember == null || secondMember == null)
				return false;
			IParameterElementCollection firstParameters = firstMember.Parameters;
			IParameterElementCollection secondParameters = secondMember.Parameters;
			if(firstParameters == null || secondParameters == null)
				return false;
			bool hasConversion = false;
			IParameterElement firstParam = null;
			IParameterElement secondParam = null;
			int parameterCount = Math.Max(firstParameters.Count, secondParameters.Count);
			for(int i = 0; i < parameterCount; i++) {
				if(i <= firstParameters.Count - 1)
					firstParam = firstParameters[i];
				if(i <= secondParameters.Count - 1)
					secondParam = secondParameters[i];

				if(firstParam == null || secondParam == null)
					return false;
				if(!TypeComparer.TypesAreEqual(_Resolver, firstParam, secondParam)) {
					if(!ArgumentsHelper.HasConversion(_Resolver, firstParam, secondParam, TypeConversionMode.ImplicitConversion))
						// no match;
						return false;
					hasConversion = true;
				}
			}
			return hasConversion;
		}

		/// <summary>
		/// Sorts the input collection in place with the comparer, so the caller's collection is
		/// reordered. It then copies elements from the front and stops after the first element that
		/// covers its neighbour. Sorted [A, B, C] with A covering B gives [A]; with no covering
		/// pair the last element is appended, giving [A, B, C]. Apply calls it only with two or
		/// more elements.
		/// </summary>
		IElementCollection FilterCoveredMembers(IElementCollection elements) {
			IElementCollection result = new IElementCollection();
			if(elements == null)
				return result;
			int argCount = _Arguments == null ? 0 : _Arguments.Count;
			IComparer comparer = new MemberWithParametersComparer(_Resolver, argCount);
			elements.Sort(comparer);
			bool countContinue = true;
			int j = elements.Count - 1;
			for(int i = 0; i < j; i++) {
				IWithParameters firstMember = elements[i] as IWithParameters;
				IWithParameters secondMember = elements[i + 1] as IWithParameters;
				result.Add(elements[i]);
				if(MemberIsCovered(firstMember, secondMember)) {
					countContinue = false;
					break;
				}
			}
			if(countContinue) {
				result.Add(elements[j]);
			}
			return result;
		}

		IElementCollection RemoveChangeableParamsIfNeeded(IElementCollection elements) {
			IElementCollection result = new IElementCollection();
			if(elements == null)
				return result;
			return result;
		}

		/// <summary>
		/// Apply runs the type filter whenever the count-and-direction step produced a collection.
		/// </summary>
		bool GetTypeFilterNecessity(IElementCollection elements) {
			return elements != null;
		}

		ITypeParameterCollection GetTypeParameters(IMemberElement element) {
			if (element == null)
				return null;
			if(!(element is IGenericElement))
				return null;
			IGenericElement el = (IGenericElement)element;
			return el.TypeParameters;
		}

		/// <summary>
		/// Follows the GenericTemplate chain to its root. It returns the element itself when it has
		/// no template, and null for null.
		/// </summary>
		IGenericElement GetGenericTemplate(IGenericElement element) {
			IGenericElement result = element;
			while(result != null && result.GenericTemplate != null) {
				result = result.GenericTemplate;
			}
			return result;
		}

		/// <summary>
		/// A type reference with HasElementType set ranks before one without (-1); equal flags tie.
		/// </summary>
		int CompareModifiers(ITypeReferenceExpression first, ITypeReferenceExpression second) {
			bool firstModifierExists = first.HasElementType;
			bool secondModifierExists = second.HasElementType;
			if(firstModifierExists == secondModifierExists)
				return 0;
			if(firstModifierExists && !secondModifierExists)
				return -1;
			if(!firstModifierExists)
				if(secondModifierExists)
					return 1;
			return 0;
		}

		/// <summary>
		/// Compares type arguments pairwise through CompareTypes, recursing into nested generics.
		/// Differing argument counts, or no arguments, give 0.
		/// </summary>
		int CompareGenerics(IGenericElement firstGeneric, IGenericElement secondGeneric, 
			ITypeReferenceExpression first, ITypeReferenceExpression second, 
			Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount) {
			int firstCount = first.TypeArguments.Count;
			int secondCount = second.TypeArguments.Count;
			if(firstCount == secondCount) {
				if(firstCount == 0)
					return 0;
				for(int i = 0; i < firstCount; i++) {
					int genericArgCompare = CompareTypes(firstGeneric, secondGeneric, first.TypeArguments[i], 
						second.TypeArguments[i], firstTypeParameterCount, secondTypeParameterCount);
					if(genericArgCompare != 0)
						return genericArgCompare;
				}
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// Records each type-parameter name once in its side's table, so CompareTypeParametersCount
		/// can count the distinct names. A concrete type ranks before a type parameter: it gives -1
		/// when only the second is a parameter.
		/// </summary>
		int CompareTypeParameters(IGenericElement firstGeneric, IGenericElement secondGeneric, 
			ITypeReferenceExpression first, ITypeReferenceExpression second, 
			Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount) {
			bool firstIsParameter = first.IsTypeParameter(firstGeneric);
			bool secondIsParameter = second.IsTypeParameter(secondGeneric);
			if(firstIsParameter && !firstTypeParameterCount.ContainsKey(first.Name))
				firstTypeParameterCount.Add(first.Name, first);
			if(secondIsParameter && !secondTypeParameterCount.ContainsKey(second.Name))
				secondTypeParameterCount.Add(second.Name, second);
			if(firstIsParameter == secondIsParameter)
				return 0;
			if(!firstIsParameter)
				if(secondIsParameter)
					return -1;
			if(firstIsParameter && !secondIsParameter)
				return 1;
			return 0;
		}

		/// <summary>
		/// Tie-breaks in order: type-parameter-ness, element-type modifier, type arguments, then
		/// the same checks on BaseType until either side is null. Every level also adds to the
		/// type-parameter tables.
		/// </summary>
		int CompareTypes(IGenericElement firstGeneric, IGenericElement secondGeneric, ITypeReferenceExpression first, ITypeReferenceExpression second, 
			Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount) {
			if(first == null || second == null)
				return 0;
			int result = CompareTypeParameters(firstGeneric, secondGeneric, first, second, firstTypeParameterCount, secondTypeParameterCount);
			if(result != 0)
				return result;
			result = CompareModifiers(first, second);
			if(result != 0)
				return result;
			result = CompareGenerics(firstGeneric, secondGeneric, first, second, firstTypeParameterCount, secondTypeParameterCount);
			if(result != 0)
				return result;
			return CompareTypes(firstGeneric, secondGeneric, first.BaseType, second.BaseType, firstTypeParameterCount, secondTypeParameterCount);
		}

		/// <summary>
		/// The side that uses fewer distinct type parameters ranks as more specific, e.g. counts 1
		/// and 2 give -1.
		/// </summary>
		int CompareTypeParametersCount(Hashtable firstTypeParameterCount, Hashtable secondTypeParameterCount) {
			int firstCount = firstTypeParameterCount.Count;
			int secondCount = secondTypeParameterCount.Count;
			if(firstCount == secondCount)
				return 0;
			if(firstCount < secondCount)
				return -1;
			return 1;
		}

		/// <summary>
		/// Uses fresh tables for each parameter pair, so distinct type parameters are counted per
		/// parameter. Example: List&lt;int&gt; against List&lt;T&gt; ties at the top, then int is
		/// concrete while T is a type parameter, giving -1.
		/// </summary>
		int CompareGenericParam(IGenericElement firstGeneric, IGenericElement secondGeneric, IParameterElement firstParam, IParameterElement secondParam) {
			ITypeReferenceExpression firstParamType = firstParam.Type;
			ITypeReferenceExpression secondParamType = secondParam.Type;
			Hashtable firstTypeParameterCount = new Hashtable();
			Hashtable secondTypeParameterCount = new Hashtable();
			int result = CompareTypes(firstGeneric, secondGeneric, firstParamType, secondParamType, firstTypeParameterCount, secondTypeParameterCount);
			if(result != 0)
				return result;
			return CompareTypeParametersCount(firstTypeParameterCount, secondTypeParameterCount);
		}

		/// <summary>
		/// Compares the members' root generic templates: a member without a template sorts first.
		/// Parameter types are then compared position by position within the given parent scopes.
		/// It stops with 0 at any missing, params-array or optional parameter.
		/// </summary>
		int CompareMemberGenericParameters(IGenericElement firstGenericParent, IGenericElement secondGenericParent, IMemberElement first, IMemberElement second) {
			IGenericElement firstTemplate = GetGenericTemplate(first as IGenericElement);
			IGenericElement secondTemplate = GetGenericTemplate(second as IGenericElement);
			IWithParameters firstWithParams = firstTemplate as IWithParameters;
			IWithParameters secondWithParams = secondTemplate as IWithParameters;
			if(firstTemplate == null && secondTemplate != null)
				return -1;
			if(firstTemplate != null && secondTemplate == null)
				return 1;
			if(firstWithParams == null && secondWithParams == null)
				return 0;
			if(firstGenericParent == null || secondGenericParent == null)
				return 0;
			int firstParamCount = firstWithParams.Parameters.Count;
			int secondParamCount = secondWithParams.Parameters.Count;
			IParameterElement firstParam = null;
			IParameterElement secondParam = null;
			int paramCount = Math.Max(firstParamCount, secondParamCount);
			for(int i = 0; i < paramCount; i++) {
				if(i <= firstParamCount - 1) {
					firstParam = firstWithParams.Parameters[i];
				}
				if(i <= secondParamCount - 1) {
					secondParam = secondWithParams.Parameters[i];
				}
				if(firstParam == null || secondParam == null) {
					return 0;
				}
				if(firstParam.IsParamArray || secondParam.IsParamArray)
					return 0;
				if(firstParam.IsOptional || secondParam.IsOptional)
					return 0;
				int comparer = CompareGenericParam(firstGenericParent, secondGenericParent, firstParam, secondParam);
				if(comparer != 0)
					return comparer;
			}

			return 0;
		}

		int CompareMemberGenericParameters(IMemberElement first, IMemberElement second) {
			// Walks both members' ParentType chains in step, starting from the members themselves,
			// and returns the first non-zero result; the walk ends when either chain runs out.
			for(IGenericElement firstParent = first as IGenericElement, secondParent = second as IGenericElement; firstParent != null && secondParent != null; firstParent = firstParent.ParentType, secondParent = secondParent.ParentType) {
				int compareMembers = CompareMemberGenericParameters(firstParent, secondParent, first, second);
				if(compareMembers != 0)
					return compareMembers;
			}
			return 0;
		}

		/// <summary>
		/// Nulls sort first. Then the member with fewer of its own type parameters ranks first,
		/// with non-generic members counting 0. For example, M(int) against M&lt;T&gt;(T) gives 0
		/// against 1, so -1. Remaining ties go to the parameter-type comparison.
		/// </summary>
		int CompareGenericMembers(IMemberElement first, IMemberElement second) {
			if(first == null && second == null)
				return 0;
			if(first == null)
				return -1;
			if(second == null)
				return 1;
			ITypeParameterCollection firstTypeParameters = GetTypeParameters(first);
			ITypeParameterCollection secondTypeParameters = GetTypeParameters(second);

			int firstParams = firstTypeParameters == null ? 0 : firstTypeParameters.Count;
			int secondParams = secondTypeParameters == null ? 0 : secondTypeParameters.Count;
			if(firstParams < secondParams)
				return -1;
			if(firstParams > secondParams)
				return 1;
			int gParams = CompareMemberGenericParameters(first, second);
			if(gParams != 0)
				return gParams;
			return 0;
		}

		/// <summary>
		/// Works on a copy. For each kept index i, later members ranking after it are removed. If a
		/// later one ranks before it, i is removed and the same index is examined again. Members
		/// comparing 0 both stay. For example, [M&lt;T&gt;(T), M(int)] drops M&lt;T&gt; and leaves
		/// [M(int)].
		/// </summary>
		IElementCollection LeaveLessGenericMembers(IElementCollection elements) {
			IElementCollection result = new IElementCollection();
			if(elements == null)
				return result;
			result.AddRange(elements);
			int i = 0;
			while(result.Count > 0 && i < result.Count) {
				int j = i + 1;
				bool leaveJ = true;
				IMemberElement curMember =  result[i] as IMemberElement;
				while(result.Count > 0 && j < result.Count) {
					IMemberElement compMember = result[j] as IMemberElement;
					int comparer = CompareGenericMembers(curMember, compMember);
					if(comparer < 0) {
						result.RemoveAt(j);
					}
					else if(comparer > 0) {
						result.RemoveAt(i);
						leaveJ = false;
						break;
					}
					else
						j++;
				}
				if(leaveJ)
					i++;
			}
			return result;
		}

		/// <summary>
		/// Builds a table keyed by argument expression across all members. An entry is false once
		/// any member's parameter type equals the argument's resolved type exactly, and that false
		/// sticks. It is true when the argument was matched but never exactly. Arguments that no
		/// parameter maps to get no entry. The result is null when any input is null.
		/// </summary>
		Hashtable GetMinMatchTable(IExpressionCollection arguments, Hashtable argumentTypes, IElementCollection members) {
			if(arguments == null || argumentTypes == null || members == null)
				return null;
			Hashtable table = new Hashtable();
			for(int i = members.Count, j = 0; j < i; j++) {
				IWithParameters m = members[j] as IWithParameters;
				if(m != null) {
					IParameterElementCollection parameters = m.Parameters;
					GetMinMatchTable(table, arguments, argumentTypes, parameters);
				}
			}
			return table;
		}

		void GetMinMatchTable(Hashtable table, IExpressionCollection arguments, Hashtable argumentTypes, IParameterElementCollection parameters) {
			if(table == null || arguments == null || argumentTypes == null || parameters == null)
				return;
			if (SignatureHelper.IsParameterListEmpty(parameters))
				return;
			for(int i = parameters.Count, j = 0; j < i; j++) {
				IParameterElement p = parameters[j];
				// Arguments are found by position j or by the parameter name, so named arguments
				// line up with their parameters.
				IExpression arg = ArgumentsHelper.GetArgument(arguments, j, p.Name);
				if(arg == null)
					continue;
				object o = table[arg];
				if(o != null) {
					if(!(bool)o)
						continue;
				}
				table[arg] = true;
				IElement argType = argumentTypes[arg] as IElement;
				if(TypeComparer.TypesAreEqual(_Resolver, argType, p.Type))
					table[arg] = false;
			}
		}

		/// <summary>
		/// Called on every filtered Apply. It resolves argument types again and skips the min-match
		/// table for Basic when there is more than one candidate. It passes the unfiltered input,
		/// not the count-filtered survivors, to GetMinMatchTable.
		/// </summary>
		void CreateMemberArgumentTypeFilter(IElementCollection elements) {
			ILanguageService languageService = ParserServices.LanguageService;

			this._ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(_Resolver, _Arguments, false, true);
			Hashtable minMatchTable = null;
			if(!languageService.IsBasic || elements.Count <= 1)
				minMatchTable = GetMinMatchTable(_Arguments, _ArgumentTypes, elements);

			// Created with implicit conversion; ApplyTypeFilter overrides the mode for each pass.
			_Filter = new MembersByArgumentTypesFilter(_Resolver, _Arguments, _ArgumentTypes, TypeConversionMode.ImplicitConversion);
			_Filter.MinMatchTable = minMatchTable;
			_Filter.CheckExtensionMethod = this.CheckExtensionMethod;
		}

		/// <summary>
		/// Switches _Filter.Mode only for this collection pass. The finally block restores it even
		/// if collection throws.
		/// </summary>
		IElementCollection ApplyTypeFilter(IElementCollection elements, TypeConversionMode mode) {
			TypeConversionMode oldMode = _Filter.Mode;
			_Filter.Mode = mode;
			try {
				return ElementCollector.CollectElements(elements, _Filter);
			}
			finally {
				_Filter.Mode = oldMode;
			}
		}

		/// <summary>
		/// The first pass uses implicit conversions. Under strict semantics, or when it finds
		/// anything, that result is returned, even when it is empty. Otherwise the explicit pass is
		/// accepted only when it yields exactly one member. If it yields none or several, the
		/// result is null, as for null or empty input.
		/// </summary>
		IElementCollection ApplyTypeFilter(IElementCollection elements, bool hasStrictSemantics) {
			if (elements == null || elements.Count == 0)
				return null;

			TypeConversionMode mode;
			mode = TypeConversionMode.ImplicitConversion;
			IElementCollection firstResult = ApplyTypeFilter(elements, mode);
			if (hasStrictSemantics || (firstResult != null && firstResult.Count > 0))
				return firstResult;

			mode = TypeConversionMode.ImplicitOrExplicitConversion;
			IElementCollection secondResult = ApplyTypeFilter(elements, mode);
			if (secondResult != null && secondResult.Count == 1)
				return secondResult;
			return null;
		}

		void RemoveNotFullMatchedMember(ISourceTreeResolver resolver, IExpressionCollection arguments, Hashtable argumentTypes, IElementCollection resultN) {
			if(resolver == null || arguments == null || argumentTypes == null || resultN == null)
				return;
			for(int i = resultN.Count - 1; i >= 0; i--) {
				IWithParameters member = resultN[i] as IWithParameters;
				if(member == null || member.Parameters == null)
					continue;
				for(int j = 0; j < member.Parameters.Count; j++) {
					IElement type = argumentTypes[arguments[j]] as IElement;
					IElement elType = resolver.ResolveElementType(member.Parameters[j]);
					if(type != null)
					if(elType != null)
					if(type.FullName != elType.FullName) {
							resultN.Remove(member);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs the whole collection pipeline on a one-element collection, rebuilding the type
		/// filter, and reports whether the element survived.
		/// </summary>
		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			IElementCollection coll = new IElementCollection();
			coll.Add(element);
			coll = Apply(coll);
			return coll != null && coll.Count > 0;
		}

		public override IElementCollection Apply(IElementCollection elements) {
			if(elements == null || elements.Count == 0)
				return elements;
			// The count-and-direction step comes first, so the type checks only see members that
			// can take this many arguments.
			IElementCollection resultN = ElementCollector.CollectElements(elements, _ParamsCountAndDirectionsFilter);
			if(!_CheckTypes)
				return resultN;
			CreateMemberArgumentTypeFilter(elements);
			bool hasStrictSemantics = SourceModelUtils.HasStrictSemantics();
			bool typeFilterNecessity = GetTypeFilterNecessity(resultN);
			if (typeFilterNecessity)
				resultN = ApplyTypeFilter(resultN, hasStrictSemantics);
			// Null, an empty collection or a single member ends resolution here.
			if (resultN == null || resultN.Count <= 1)
				return resultN;
			if(this.SkipOverloadResolution)
				return resultN;
			
			// to filter member like M(params object[] args) 
			// and M(params Objec x, string y) where M("text") is the member invoke
			resultN = FilterCoveredMembers(resultN);

			if(resultN == null || resultN.Count <= 1)
				return resultN;

			// The mode only affects the lambda conversion check inside FullMatch. Plain arguments
			// always need an identical full type name.
			TypeConversionMode fullMatchMode = TypeConversionMode.ImplicitConversion;
			if (!hasStrictSemantics) fullMatchMode = TypeConversionMode.ImplicitAndExplicitConversion;
			IElementCollection fullMatches = FindFullMatchMembers(resultN, _Arguments, fullMatchMode);
			// A single exact match wins outright. Several exact matches are narrowed only by
			// genericity.
			if(fullMatches != null && fullMatches.Count > 0) {
				if(fullMatches.Count == 1)
					return fullMatches;
				else
					return LeaveLessGenericMembers(fullMatches);
			}
				
			resultN = LeaveLessGenericMembers(resultN);
			if(resultN == null || resultN.Count <= 1)
				return resultN;
			return resultN;
		}
	
		/// <summary>
		/// When true, Apply returns every type-compatible member without ranking overloads.
		/// </summary>
		public bool SkipOverloadResolution {
			get { return _SkipOverloadResolution; }
			set { _SkipOverloadResolution = value; }
		}
		
		/// <summary>
		/// Copied into _Filter each time CreateMemberArgumentTypeFilter runs, so it must be set
		/// before Apply.
		/// </summary>
		public bool CheckExtensionMethod {
			get { return _CheckExtensionMethod; }
			set { _CheckExtensionMethod = value; }
		}
	}
}

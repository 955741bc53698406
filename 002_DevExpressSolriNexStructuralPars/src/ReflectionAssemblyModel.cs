// Stands in for the metadata assembly model that AssemblyReferenceManager.cs (issue 10) builds from
// an assembly file: here the types of a loaded assembly are read through reflection into the same
// lite metadata elements. Drop this file when that model joins the build.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.SolriNex.StructuralParser
{
	class ReflectionAssemblyModel : IAssemblyModel
	{
		Assembly _Assembly;
		Dictionary<string, LiteElement> _Elements = new Dictionary<string, LiteElement>(StringComparer.OrdinalIgnoreCase);

		public ReflectionAssemblyModel(Assembly assembly)
		{
			_Assembly = assembly;
		}
		public string Name
		{
			get { return _Assembly.GetName().Name; }
		}
		/// <summary>
		/// The model keeps no element for the assembly itself.
		/// </summary>
		public IElement Assembly
		{
			get { return null; }
		}
		public string[] FriendAssemblyNames
		{
			get { return new string[0]; }
		}
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			return FindElementByFullName(fullName, true, caseSensitive);
		}
		/// <summary>
		/// The type (nested types by "Outer.Inner" when searchInNestedTypes) or namespace with the
		/// full name, as a lite metadata element; the same element is returned for the same name.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool searchInNestedTypes, bool caseSensitive)
		{
			if (string.IsNullOrEmpty(fullName))
				return null;
			LiteElement result;
			if (_Elements.TryGetValue(fullName, out result) && (!caseSensitive || result.FullName == fullName))
				return result;
			Type type = _Assembly.GetType(fullName, false, !caseSensitive);
			if (type == null && searchInNestedTypes && fullName.IndexOf('.') > 0)
			{
				int index = fullName.LastIndexOf('.');
				type = _Assembly.GetType(fullName.Substring(0, index) + "+" + fullName.Substring(index + 1), false, !caseSensitive);
			}
			if (type != null)
				result = CreateType(type);
			else if (IsNamespace(fullName, caseSensitive))
				result = GetNamespace(fullName);
			else
				return null;
			_Elements[fullName] = result;
			return result;
		}
		/// <summary>
		/// A type gets its members (fields, properties, methods and constructors that code outside
		/// the assembly can reach) when the model creates it, so nothing is left to complete.
		/// </summary>
		public void CompleteElement(IElement element, bool full)
		{
		}
		public void CompleteElementIfNeeded(IElement element)
		{
		}
		bool IsNamespace(string fullName, bool caseSensitive)
		{
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			foreach (Type type in _Assembly.GetExportedTypes())
				if (type.Namespace != null && (string.Equals(type.Namespace, fullName, comparison) || type.Namespace.StartsWith(fullName + ".", comparison)))
					return true;
			return false;
		}
		LiteElement GetNamespace(string fullName)
		{
			LiteElement result;
			if (_Elements.TryGetValue(fullName, out result) && result is LiteMetaDataNamespaceElement)
				return result;
			LiteMetaDataNamespaceElement ns = new LiteMetaDataNamespaceElement();
			int index = fullName.LastIndexOf('.');
			ns.Name = index < 0 ? fullName : fullName.Substring(index + 1);
			if (index > 0)
				ns.SetParent(GetNamespace(fullName.Substring(0, index)));
			else
				ns.SetAssemblyModel(this);
			_Elements[fullName] = ns;
			return ns;
		}
		LiteElement CreateType(Type type)
		{
			LiteMetaDataTypeElement result;
			if (type.IsEnum)
				result = new LiteMetaDataEnumerationElement();
			else if (type.IsValueType)
				result = new LiteMetaDataStructElement();
			else if (type.IsInterface)
				result = new LiteMetaDataInterfaceElement();
			else if (typeof(Delegate).IsAssignableFrom(type) && type != typeof(Delegate) && type != typeof(MulticastDelegate))
				result = new LiteMetaDataDelegateElement();
			else
				result = new LiteMetaDataClassElement();
			result.Name = type.Name;
			result.Visibility = MemberVisibility.Public;
			result.IsStatic = type.IsAbstract && type.IsSealed;
			if (type.DeclaringType != null)
				result.SetParent(FindElementByFullName(type.DeclaringType.FullName.Replace('+', '.'), true, true));
			else if (type.Namespace != null)
				result.SetParent(GetNamespace(type.Namespace));
			else
				result.SetAssemblyModel(this);
			if (type.BaseType != null)
				result.SetPrimaryAncestor(CreateTypeReference(type.BaseType));
			foreach (Type implemented in type.GetInterfaces())
				result.AddSecondaryAncestor(CreateTypeReference(implemented));
			AddMembers(result, type);
			return result;
		}
		static bool IsVisible(MethodBase method)
		{
			return method != null && (method.IsPublic || method.IsFamily || method.IsFamilyOrAssembly);
		}
		static MemberVisibility GetVisibility(bool isPublic, bool isFamily)
		{
			return isPublic ? MemberVisibility.Public : isFamily ? MemberVisibility.Protected : MemberVisibility.ProtectedInternal;
		}
		void AddMembers(LiteMetaDataTypeElement result, Type type)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
			foreach (FieldInfo field in type.GetFields(flags))
			{
				if (!field.IsPublic && !field.IsFamily && !field.IsFamilyOrAssembly)
					continue;
				LiteMetaDataFieldElement element = type.IsEnum ? new LiteMetaDataEnumElement() : field.IsLiteral ? new LiteMetaDataFieldConstElement() : new LiteMetaDataFieldElement();
				element.Name = field.Name;
				element.Visibility = GetVisibility(field.IsPublic, field.IsFamily);
				element.IsStatic = field.IsStatic && !field.IsLiteral;
				element.SetMemberType(CreateTypeReference(field.FieldType));
				result.AddChild(element);
			}
			foreach (PropertyInfo property in type.GetProperties(flags))
			{
				MethodInfo accessor = property.GetGetMethod(true) ?? property.GetSetMethod(true);
				if (!IsVisible(accessor))
					continue;
				ParameterInfo[] indexParameters = property.GetIndexParameters();
				LiteMetaDataTypedMemberElement element;
				if (indexParameters.Length > 0)
				{
					LiteMetaDataIndexerPropertyElement indexer = new LiteMetaDataIndexerPropertyElement();
					AddParameters(indexer, indexParameters);
					element = indexer;
				}
				else
					element = new LiteMetaDataPropertyElement();
				element.Name = property.Name;
				element.Visibility = GetVisibility(accessor.IsPublic, accessor.IsFamily);
				element.IsStatic = accessor.IsStatic;
				element.SetMemberType(CreateTypeReference(property.PropertyType));
				result.AddChild(element);
			}
			foreach (MethodInfo method in type.GetMethods(flags))
			{
				if (!IsVisible(method) || (method.IsSpecialName && !method.Name.StartsWith("op_")))
					continue;
				LiteMetaDataMethodElement element = method.ReturnType == typeof(void) ? (LiteMetaDataMethodElement)new LiteMetaDataProcedureElement() : new LiteMetaDataFunctionElement();
				element.Name = method.Name;
				element.Visibility = GetVisibility(method.IsPublic, method.IsFamily);
				element.IsStatic = method.IsStatic;
				element.IsVirtual = method.IsVirtual && !method.IsFinal;
				element.IsAbstract = method.IsAbstract;
				element.SetMemberType(CreateTypeReference(method.ReturnType));
				AddParameters(element, method.GetParameters());
				result.AddChild(element);
			}
			foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (!IsVisible(constructor))
					continue;
				LiteMetaDataConstructorElement element = new LiteMetaDataConstructorElement();
				element.Name = type.Name;
				element.Visibility = GetVisibility(constructor.IsPublic, constructor.IsFamily);
				AddParameters(element, constructor.GetParameters());
				result.AddChild(element);
			}
		}
		static void AddParameters(LiteMetaDataWithParametersElement element, ParameterInfo[] parameters)
		{
			foreach (ParameterInfo parameter in parameters)
			{
				LiteMetaDataParameterElement result = parameter.IsOptional ? new LiteMetaDataOptionalParameterElement() : new LiteMetaDataParameterElement();
				result.Name = parameter.Name;
				if (parameter.ParameterType.IsByRef)
					result.Direction = parameter.IsOut ? ArgumentDirection.Out : ArgumentDirection.Ref;
				else if (parameter.IsDefined(typeof(ParamArrayAttribute), false))
					result.Direction = ArgumentDirection.ParamArray;
				result.SetMemberType(CreateTypeReference(parameter.ParameterType));
				element.AddParameter(result);
			}
		}
		/// <summary>
		/// A reference by full name ("System.Int32"); arrays keep their element type and rank,
		/// by-reference types stand for their element type, generic types are named by their
		/// definition ("System.Collections.Generic.List`1").
		/// </summary>
		static LiteMetaDataTypeReferenceExpression CreateTypeReference(Type type)
		{
			if (type.IsByRef)
				type = type.GetElementType();
			if (type.IsArray)
				return new LiteMetaDataArrayTypeReferenceExpression(CreateTypeReference(type.GetElementType()), type.GetArrayRank());
			if (type.IsGenericType && !type.IsGenericTypeDefinition)
				type = type.GetGenericTypeDefinition();
			LiteMetaDataSimpleTypeReferenceExpression result = new LiteMetaDataSimpleTypeReferenceExpression();
			result.Name = type.IsGenericParameter ? type.Name : (type.FullName ?? type.Name).Replace('+', '.');
			return result;
		}
	}
}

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
		/// Types read through reflection come with their members already.
		/// </summary>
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
			if (type.DeclaringType != null)
				result.SetParent(FindElementByFullName(type.DeclaringType.FullName.Replace('+', '.'), true, true));
			else if (type.Namespace != null)
				result.SetParent(GetNamespace(type.Namespace));
			if (type.BaseType != null)
			{
				LiteMetaDataSimpleTypeReferenceExpression ancestor = new LiteMetaDataSimpleTypeReferenceExpression();
				ancestor.Name = type.BaseType.FullName;
				result.SetPrimaryAncestor(ancestor);
			}
			return result;
		}
	}
}

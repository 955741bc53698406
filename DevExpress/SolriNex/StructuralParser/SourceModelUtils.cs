using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	static class SourceModelUtils
	{
		const string STR_XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

		/// <summary>
		/// C# code of an override of the member: a method with the same parameters, or a property
		/// with a getter. With callBase the body calls the base member; codeBefore and codeAfter
		/// go before and after that call.
		/// </summary>
		public static string GetOverrideCode(LiteMetaDataMemberElement member, bool callBase, string codeBefore, string codeAfter)
		{
			string typeName = SignatureBuilder.GetTypeName(member as LiteMetaDataTypedMemberElement);
			bool returnsValue = typeName.Length > 0 && typeName != "Void" && typeName != "System.Void";
			StringBuilder code = new StringBuilder();
			code.Append(GetVisibilityKeyword(member.Visibility)).Append(" override ");
			code.Append(returnsValue ? typeName : "void").Append(' ').Append(member.Name);
			string baseCall = "base." + member.Name;
			IWithParameters method = member as IWithParameters;
			if (method != null)
			{
				StringBuilder declared = new StringBuilder();
				StringBuilder passed = new StringBuilder();
				IParameterElementCollection parameters = method.Parameters;
				for (int i = 0; i < parameters.Count; i++)
				{
					LiteMetaDataParameterElement parameter = parameters[i] as LiteMetaDataParameterElement;
					string separator = i > 0 ? ", " : string.Empty;
					declared.Append(separator).Append(SignatureBuilder.GetTypeName(parameter)).Append(' ').Append(parameter.Name);
					passed.Append(separator).Append(parameter.Name);
				}
				code.Append('(').Append(declared).Append(")\r\n{\r\n");
				baseCall += "(" + passed + ")";
			}
			else
				code.Append("\r\n{\r\nget\r\n{\r\n");
			code.Append(codeBefore);
			if (callBase)
				code.Append(returnsValue ? "return " : string.Empty).Append(baseCall).Append(";\r\n");
			code.Append(codeAfter);
			if (method == null)
				code.Append("}\r\n");
			return code.Append("}\r\n").ToString();
		}

		static string GetVisibilityKeyword(MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Public:
					return "public";
				case MemberVisibility.Protected:
					return "protected";
				case MemberVisibility.Internal:
					return "internal";
				case MemberVisibility.ProtectedInternal:
					return "protected internal";
			}
			return "private";
		}

		/// <summary>
		/// Turns the C++ and pointer member access operators ("::", "->") into dots.
		/// </summary>
		public static string ReplaceAccessOperators(string name)
		{
			if (name == null)
				return null;
			return name.Replace("::", ".").Replace("->", ".");
		}
		/// <summary>
		/// Drops the verbatim-identifier mark ("@class" is the name "class").
		/// </summary>
		public static string CleanUpName(string name)
		{
			if (name != null && name.StartsWith("@"))
				return name.Substring(1);
			return name;
		}
		/// <summary>
		/// The scope a declaration belongs to: the element that holds it.
		/// </summary>
		public static IElement GetParent(IElement element)
		{
			return element == null ? null : element.Parent;
		}
		static bool HasExtension(ISourceFile file, params string[] extensions)
		{
			if (file == null || file.Name == null)
				return false;
			string extension = Path.GetExtension(file.Name);
			foreach (string candidate in extensions)
				if (String.Compare(extension, candidate, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}
		public static bool IsXamlFile(ISourceFile file)
		{
			return HasExtension(file, ".xaml");
		}
		public static bool IsAspxFile(ISourceFile file)
		{
			return HasExtension(file, ".aspx", ".ascx", ".asmx", ".master", ".ashx");
		}
		/// <summary>
		/// A markup name without its namespace prefix ("local:MyControl" gives "MyControl").
		/// </summary>
		public static string GetXamlNameWithoutQualifier(string name)
		{
			if (name == null)
				return null;
			int index = name.IndexOf(':');
			return index < 0 ? name : name.Substring(index + 1);
		}
		/// <summary>
		/// The name of the attribute that gives a markup file's class ("x:Class").
		/// </summary>
		public static string GetXamlClassQualifiedName(SourceFile file)
		{
			return IsXamlFile(file) ? "x:Class" : null;
		}
		/// <summary>
		/// True for the "global" alias qualifier ("global::System").
		/// </summary>
		public static bool IsGlobalReferenceExpression(IReferenceExpression expression)
		{
			IQualifiedAliasExpression alias = expression as IQualifiedAliasExpression;
			return alias != null && alias.IsGlobal;
		}
		/// <summary>
		/// The elements below an element, depth first, that the filter passes.
		/// </summary>
		public static IEnumerable<IElement> GetElementEnumerator(IElement element, PredicateElementFilter filter)
		{
			if (element == null)
				yield break;
			foreach (IElement child in element.Children)
			{
				if (filter.Apply(child))
					yield return child;
				foreach (IElement nested in GetElementEnumerator(child, filter))
					yield return nested;
			}
		}
		/// <summary>
		/// The project's own node of the element's file (the file the project lists under that
		/// path), or the element's file when it belongs to no project.
		/// </summary>
		public static SourceFile GetSourceFileProxy(IElement element)
		{
			SourceFile file = element == null ? null : element.FirstFile as SourceFile;
			if (file == null || file.Project == null)
				return file;
			SourceFile proxy = file.Project.FindDiskFile(file);
			return proxy != null ? proxy : file;
		}
		/// <summary>
		/// The innermost namespace of a dotted name, each part nested in the one before; the
		/// outermost is added to the collection.
		/// </summary>
		public static Namespace RequestNamespace(LanguageElementCollection elements, string name)
		{
			Namespace result = null;
			foreach (string part in name.Split('.'))
			{
				Namespace ns = new Namespace(part);
				if (result == null)
					elements.Add(ns);
				else
					result.AddNode(ns);
				result = ns;
			}
			return result;
		}
		/// <summary>
		/// The prefix a markup file gives the xaml namespace ("x" for xmlns:x="...xaml"); "x" when
		/// the file declares none.
		/// </summary>
		public static string GetXamlNamesQualifier(SourceFile file)
		{
			foreach (IElement element in file.AllChildren)
			{
				HtmlAttribute attribute = element as HtmlAttribute;
				if (attribute != null && attribute.Name.StartsWith("xmlns:") && attribute.Value == STR_XamlNamespace)
					return attribute.Name.Substring("xmlns:".Length);
			}
			return "x";
		}
		/// <summary>
		/// A name with the markup prefix ("Class" and "x" give "x:Class").
		/// </summary>
		public static string GetXamlQualifiedName(string name, string qualifier)
		{
			return String.IsNullOrEmpty(qualifier) ? name : qualifier + ":" + name;
		}
		/// <summary>
		/// Strict semantics allow implicit conversions only when choosing overloads: true for
		/// every language but Basic.
		/// </summary>
		public static bool HasStrictSemantics()
		{
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService == null || !languageService.IsBasic;
		}
	}
}

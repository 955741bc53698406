using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	static class SourceModelUtils
	{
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
	}
}

using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Builds a member's signature: its name and, for members with parameters, the parameter
	/// types in parentheses, as in "Add(Int32, String)".
	/// </summary>
	static class SignatureBuilder
	{
		public static string GetSignature(LiteMetaDataMemberElement member)
		{
			StringBuilder result = new StringBuilder(member.Name);
			IWithParameters withParameters = member as IWithParameters;
			if (withParameters == null)
				return result.ToString();
			result.Append('(');
			IParameterElementCollection parameters = withParameters.Parameters;
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
					result.Append(", ");
				result.Append(GetTypeName(parameters[i] as LiteMetaDataTypedMemberElement));
			}
			return result.Append(')').ToString();
		}

		internal static string GetTypeName(LiteMetaDataTypedMemberElement member)
		{
			if (member == null || member.MemberType == null)
				return string.Empty;
			return member.MemberType.Name;
		}
	}
}

/*
 * Holds a member's modifiers as plain flags that the resolver reads and sets. Each property reads
 * or writes only its own field, with no check against the others, and NameQualifier is always
 * null.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	// The modifiers of a lite member, as the resolver reads and sets them.
	abstract partial class LiteMemberElement
	{
		/// <summary>
		/// All flags start false on a new or freshly read element. LiteMemberElement's WriteData
		/// and CloneDataFrom carry only the visibility, not these flags.
		/// </summary>
		bool _IsStatic;
		bool _IsAbstract;
		bool _IsVirtual;
		bool _IsNew;
		bool _IsConst;
		bool _IsVolatile;
		bool _IsConstVolatile;

		public IExpression NameQualifier
		{
			get { return null; }
		}
		public bool IsStatic
		{
			get { return _IsStatic; }
			set { _IsStatic = value; }
		}
		public bool IsAbstract
		{
			get { return _IsAbstract; }
			set { _IsAbstract = value; }
		}
		public bool IsVirtual
		{
			get { return _IsVirtual; }
			set { _IsVirtual = value; }
		}
		public bool IsNew
		{
			get { return _IsNew; }
			set { _IsNew = value; }
		}
		public bool IsConst
		{
			get { return _IsConst; }
			set { _IsConst = value; }
		}
		public bool IsVolatile
		{
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}
		public bool IsConstVolatile
		{
			get { return _IsConstVolatile; }
			set { _IsConstVolatile = value; }
		}
	}
}

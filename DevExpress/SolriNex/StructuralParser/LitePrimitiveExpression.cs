using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A literal value computed while resolving (a folded constant); its primitive type is that
	/// of the value.
	/// </summary>
	class LitePrimitiveExpression : LiteElement, IPrimitiveExpression
	{
		object _Value;

		public LitePrimitiveExpression(object value)
			: base(Convert.ToString(value))
		{
			_Value = value;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PrimitiveExpression; }
		}
		public IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public object Value
		{
			get { return _Value; }
		}
		public PrimitiveType PrimitiveType
		{
			get { return _Value == null ? PrimitiveType.Object : PrimitiveTypeUtils.ToPrimitiveType(_Value.GetType().FullName); }
		}
	}
}

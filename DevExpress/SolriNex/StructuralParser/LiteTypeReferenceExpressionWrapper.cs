namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type reference that already knows the type it stands for: resolving it gives that type.
	/// </summary>
	class LiteTypeReferenceExpressionWrapper : LiteTypeReferenceExpression
	{
		IElement _ResolvedType;

		public LiteTypeReferenceExpressionWrapper(LiteTypeReferenceExpression reference)
			: base(reference == null ? null : reference.Name)
		{
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (_ResolvedType != null)
				return _ResolvedType;
			return base.Resolve(resolver);
		}
		public IElement ResolvedType
		{
			get { return _ResolvedType; }
			set { _ResolvedType = value; }
		}
	}
}

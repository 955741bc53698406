/*
 * An attribute entry in the lite symbol cache, holding its name and its argument list. It always
 * reports the Attribute element type and has no qualifier.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite attribute of a member, with its arguments.
	/// </summary>
	[Serializable]
	class LiteAttributeElement : LiteElement, IAttributeElement
	{
		LiteExpressionCollection _Arguments = new LiteExpressionCollection();

		/// <summary>
		/// The parameterless form leaves the argument list empty.
		/// </summary>
		public LiteAttributeElement()
		{
		}

		/// <summary>
		/// The arguments go into this element's own list rather than sharing the caller's
		/// collection.
		/// </summary>
		public LiteAttributeElement(string name, IExpressionCollection arguments)
			: base(name)
		{
			_Arguments.AddRange(arguments);
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Attribute; }
		}

		public IExpressionCollection Arguments
		{
			get { return _Arguments; }
		}

		public IExpression Qualifier
		{
			get { return null; }
		}
	}
}

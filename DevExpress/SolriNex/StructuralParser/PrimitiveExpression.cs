/*
 * Models a literal by keeping its value and its primitive type; the element's name is the value's
 * text from Convert.ToString.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A literal: a number, string, character, true/false or null.
	/// </summary>
	public class PrimitiveExpression : Expression, IPrimitiveExpression {
		object _Value;
		PrimitiveType _PrimitiveType;

		/// <summary>
		/// The type comes from the value's runtime type name: an int gives System.Int32, which maps
		/// to Int32. A null value is typed Object, and a runtime type with no mapping gives
		/// Unknown.
		/// </summary>
		public PrimitiveExpression(object value) : this(value, value == null ? PrimitiveType.Object : PrimitiveTypeUtils.ToPrimitiveType(value.GetType().FullName)) {
		}
		public PrimitiveExpression(object value, PrimitiveType primitiveType) : base(Convert.ToString(value)) {
			_Value = value;
			_PrimitiveType = primitiveType;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.PrimitiveExpression; }
		}
		public object Value {
			get { return _Value; }
		}
		public PrimitiveType PrimitiveType {
			get { return _PrimitiveType; }
		}
		public bool IsNullLiteral {
			get { return _Value == null; }
		}
	}
}

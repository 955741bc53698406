using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The primitive types: their full names, literal value ranges and the binary promotion rules.
	/// </summary>
	public static class PrimitiveTypeUtils {
		static readonly Dictionary<string, PrimitiveType> s_ByFullName = new Dictionary<string, PrimitiveType> {
			{ "System.Void", PrimitiveType.Void }, { "System.Boolean", PrimitiveType.Boolean }, { "System.Char", PrimitiveType.Char },
			{ "System.SByte", PrimitiveType.SByte }, { "System.Byte", PrimitiveType.Byte }, { "System.Int16", PrimitiveType.Int16 },
			{ "System.UInt16", PrimitiveType.UInt16 }, { "System.Int32", PrimitiveType.Int32 }, { "System.UInt32", PrimitiveType.UInt32 },
			{ "System.Int64", PrimitiveType.Int64 }, { "System.UInt64", PrimitiveType.UInt64 }, { "System.Single", PrimitiveType.Single },
			{ "System.Double", PrimitiveType.Double }, { "System.Decimal", PrimitiveType.Decimal }, { "System.String", PrimitiveType.String },
			{ "System.Object", PrimitiveType.Object }, { "System.DateTime", PrimitiveType.DateTime }, { "System.IntPtr", PrimitiveType.Pointer }
		};
		// Binary numeric promotion order (C#): the wider of two operands wins, int at least.
		static readonly PrimitiveType[] s_PromotionOrder = new PrimitiveType[] {
			PrimitiveType.Int32, PrimitiveType.UInt32, PrimitiveType.Int64, PrimitiveType.UInt64, PrimitiveType.Single, PrimitiveType.Double, PrimitiveType.Decimal
		};

		public static string GetFullTypeName(PrimitiveType type) {
			switch (type) {
				case PrimitiveType.Bool:
					return "System.Boolean";
				case PrimitiveType.Int:
					return "System.Int32";
				case PrimitiveType.Unknown:
					return null;
			}
			foreach (KeyValuePair<string, PrimitiveType> pair in s_ByFullName)
				if (pair.Value == type)
					return pair.Key;
			return null;
		}
		/// <summary>
		/// The full name of a primitive type given by full or short name ("Int32" or "System.Int32"),
		/// or null when the name is not a primitive type.
		/// </summary>
		public static string GetFullTypeName(string name) {
			if (String.IsNullOrEmpty(name))
				return null;
			if (s_ByFullName.ContainsKey(name))
				return name;
			string full = "System." + name;
			return s_ByFullName.ContainsKey(full) ? full : null;
		}
		public static bool IsPrimitiveType(string fullName) {
			return fullName != null && s_ByFullName.ContainsKey(fullName);
		}
		public static PrimitiveType ToPrimitiveType(string fullName) {
			PrimitiveType result;
			if (fullName != null && s_ByFullName.TryGetValue(fullName, out result))
				return result;
			return PrimitiveType.Unknown;
		}
		public static PrimitiveType ToPrimitiveType(IElement type) {
			return type == null ? PrimitiveType.Unknown : ToPrimitiveType(type.FullName);
		}
		public static bool IsIntegerType(PrimitiveType type) {
			switch (type) {
				case PrimitiveType.SByte: case PrimitiveType.Byte: case PrimitiveType.Int16: case PrimitiveType.UInt16:
				case PrimitiveType.Int32: case PrimitiveType.Int: case PrimitiveType.UInt32: case PrimitiveType.Int64: case PrimitiveType.UInt64:
					return true;
			}
			return false;
		}
		public static bool IsIntegerType(string fullName) {
			return IsIntegerType(ToPrimitiveType(fullName));
		}
		public static bool IsNumericType(string fullName) {
			PrimitiveType type = ToPrimitiveType(fullName);
			return IsIntegerType(type) || type == PrimitiveType.Single || type == PrimitiveType.Double || type == PrimitiveType.Decimal || type == PrimitiveType.Char;
		}
		public static bool IsInt(decimal value) {
			return value >= int.MinValue && value <= int.MaxValue;
		}
		public static bool IsLong(decimal value) {
			return value >= long.MinValue && value <= long.MaxValue;
		}
		public static bool IsULong(decimal value) {
			return value >= ulong.MinValue && value <= ulong.MaxValue;
		}
		/// <summary>
		/// True when an integer literal's value lies in the range of the integer type.
		/// </summary>
		public static bool FitsInto(object value, string fullName) {
			decimal number;
			try {
				number = Convert.ToDecimal(value);
			}
			catch (Exception) {
				return false;
			}
			switch (ToPrimitiveType(fullName)) {
				case PrimitiveType.SByte: return number >= sbyte.MinValue && number <= sbyte.MaxValue;
				case PrimitiveType.Byte: return number >= byte.MinValue && number <= byte.MaxValue;
				case PrimitiveType.Int16: return number >= short.MinValue && number <= short.MaxValue;
				case PrimitiveType.UInt16: return number >= ushort.MinValue && number <= ushort.MaxValue;
				case PrimitiveType.Int32: return IsInt(number);
				case PrimitiveType.UInt32: return number >= uint.MinValue && number <= uint.MaxValue;
				case PrimitiveType.Int64: return IsLong(number);
				case PrimitiveType.UInt64: return IsULong(number);
			}
			return false;
		}
		/// <summary>
		/// The types a literal value can stand for, narrowest first: an integer literal fits every
		/// integer type whose range holds it.
		/// </summary>
		public static List<PrimitiveType> GetPrimitiveTypes(object value) {
			List<PrimitiveType> result = new List<PrimitiveType>();
			if (value == null)
				return result;
			if (value is int || value is long || value is uint || value is ulong || value is short || value is ushort || value is byte || value is sbyte) {
				foreach (PrimitiveType type in new PrimitiveType[] { PrimitiveType.SByte, PrimitiveType.Byte, PrimitiveType.Int16, PrimitiveType.UInt16,
					PrimitiveType.Int32, PrimitiveType.UInt32, PrimitiveType.Int64, PrimitiveType.UInt64 })
					if (FitsInto(value, GetFullTypeName(type)))
						result.Add(type);
				return result;
			}
			PrimitiveType own = ToPrimitiveType(value.GetType().FullName);
			if (own != PrimitiveType.Unknown)
				result.Add(own);
			return result;
		}
		/// <summary>
		/// The operand types a binary operator may see for a literal: an integer literal is also
		/// taken as every wider numeric type.
		/// </summary>
		public static List<PrimitiveType> GetBinaryOperatorPossibleTypes(object value) {
			if (value == null)
				return new List<PrimitiveType>();
			return GetBinaryOperatorPossibleTypes(ToPrimitiveType(value.GetType().FullName));
		}
		public static List<PrimitiveType> GetBinaryOperatorPossibleTypes(PrimitiveType type) {
			List<PrimitiveType> result = new List<PrimitiveType>();
			if (type == PrimitiveType.Unknown)
				return result;
			int index = Array.IndexOf(s_PromotionOrder, PromoteType(type));
			if (index < 0) {
				result.Add(type);
				return result;
			}
			for (int i = index; i < s_PromotionOrder.Length; i++)
				result.Add(s_PromotionOrder[i]);
			return result;
		}
		/// <summary>
		/// Unary promotion: the small integer types and char become int.
		/// </summary>
		public static PrimitiveType PromoteType(PrimitiveType type) {
			switch (type) {
				case PrimitiveType.SByte: case PrimitiveType.Byte: case PrimitiveType.Int16: case PrimitiveType.UInt16:
				case PrimitiveType.Char: case PrimitiveType.Int:
					return PrimitiveType.Int32;
				case PrimitiveType.Bool:
					return PrimitiveType.Boolean;
			}
			return type;
		}
		public static PrimitiveType PromoteType(IElement type) {
			return PromoteType(ToPrimitiveType(type));
		}
		/// <summary>
		/// Binary promotion: both operands are promoted and the wider one is the result; uint with
		/// a signed operand gives long, a string operand gives string.
		/// </summary>
		public static PrimitiveType PromoteTypes(PrimitiveType first, PrimitiveType second) {
			if (first == PrimitiveType.String || second == PrimitiveType.String)
				return PrimitiveType.String;
			first = PromoteType(first);
			second = PromoteType(second);
			int i = Array.IndexOf(s_PromotionOrder, first);
			int j = Array.IndexOf(s_PromotionOrder, second);
			if (i < 0 || j < 0)
				return first == second ? first : PrimitiveType.Object;
			if ((first == PrimitiveType.UInt32 && second == PrimitiveType.Int32) || (first == PrimitiveType.Int32 && second == PrimitiveType.UInt32))
				return PrimitiveType.Int64;
			return s_PromotionOrder[Math.Max(i, j)];
		}
		public static PrimitiveType PromoteTypes(IElement first, IElement second) {
			return PromoteTypes(ToPrimitiveType(first), ToPrimitiveType(second));
		}
	}
}

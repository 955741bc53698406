using System;

namespace DevExpress.DXCore.Constants
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>
	/// The text commands that may sit in text to be inserted, each between
	/// SolriNex.Constants.TextCommandBegin and TextCommandEnd.
	/// </summary>
	public static class TextCommands
	{
		public static readonly string Caret = SolriNex.Constants.TextCommandBegin + "Caret" + SolriNex.Constants.TextCommandEnd;
		public static readonly string BlockAnchor = SolriNex.Constants.TextCommandBegin + "BlockAnchor" + SolriNex.Constants.TextCommandEnd;

		/// <summary>
		/// Opens a field; the field's text follows and FieldEnd() closes it.
		/// </summary>
		public static string FieldStart()
		{
			return SolriNex.Constants.TextCommandBegin + "Field(";
		}

		public static string FieldEnd()
		{
			return ")" + SolriNex.Constants.TextCommandEnd;
		}
	}
}

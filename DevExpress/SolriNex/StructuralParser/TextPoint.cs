namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A position in a document (line and offset); it converts to and from a SourcePoint.
	/// </summary>
	public struct TextPoint {
		SourcePoint _Point;

		public TextPoint(int line, int offset) {
			_Point = new SourcePoint(line, offset);
		}
		public static implicit operator SourcePoint(TextPoint point) {
			return point._Point;
		}
		public static implicit operator TextPoint(SourcePoint point) {
			TextPoint result = new TextPoint();
			result._Point = point;
			return result;
		}
	}
}

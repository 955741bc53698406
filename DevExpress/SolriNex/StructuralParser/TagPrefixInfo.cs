namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A tag prefix registered for server controls (Register directive or web.config): the
	/// namespace and assembly its tags come from.
	/// </summary>
	public class TagPrefixInfo {
		string _Name;
		string _Namespace;
		string _Assembly;

		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public string Namespace {
			get { return _Namespace; }
			set { _Namespace = value; }
		}
		public string Assembly {
			get { return _Assembly; }
			set { _Assembly = value; }
		}
	}
}

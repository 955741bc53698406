namespace DevExpress.SolriNex.StructuralParser {
	// The tree operations the project symbol cache uses to build declarations for page, markup
	// and generated files.
	public abstract partial class LanguageElement {
		SourceRange _NameRange;

		public void AddNodes(LanguageElementCollection nodes) {
			foreach (LanguageElement node in nodes)
				AddNode(node);
		}
		/// <summary>
		/// A detail node (such as a member's type reference) belongs to the element but is not one
		/// of its children.
		/// </summary>
		public void AddDetailNode(LanguageElement node) {
			node.SetParent(this);
		}
		/// <summary>
		/// A copy of the element and its subtree, not parented.
		/// </summary>
		public virtual LanguageElement Clone() {
			LanguageElement result = (LanguageElement)MemberwiseClone();
			result._Parent = null;
			result._Nodes = new IElementCollection();
			foreach (IElement node in _Nodes)
				result.AddNode(((LanguageElement)node).Clone());
			return result;
		}
		public IElementCollection Nodes {
			get { return _Nodes; }
		}
		public int NodeCount {
			get { return _Nodes.Count; }
		}
		/// <summary>
		/// The range of the name; when none is set, the element's range.
		/// </summary>
		public SourceRange NameRange {
			get { return _NameRange.IsEmpty ? _Range : _NameRange; }
			set { _NameRange = value; }
		}
	}
}

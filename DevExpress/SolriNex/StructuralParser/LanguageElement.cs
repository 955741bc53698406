namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An element of a parsed source tree. A parser builds the tree with AddNode; each node knows
	/// its parent, name, range and element type.
	/// </summary>
	public abstract partial class LanguageElement : IElement {
		string _Name;
		LanguageElement _Parent;
		SourceRange _Range;
		IElementCollection _Nodes = new IElementCollection();

		protected LanguageElement(string name) {
			_Name = name;
		}

		public void AddNode(LanguageElement node) {
			node.SetParent(this);
			_Nodes.Add(node);
		}

		public void SetParent(LanguageElement parent) {
			_Parent = parent;
		}

		public void SetRange(SourceRange range) {
			_Range = range;
		}

		public string Name {
			get { return _Name; }
		}

		public abstract LanguageElementType ElementType { get; }

		public LanguageElement Parent {
			get { return _Parent; }
		}

		IElement IElement.Parent {
			get { return _Parent; }
		}

		/// <summary>
		/// A copy of the child list: adding to it does not change the tree.
		/// </summary>
		public IElementCollection Children {
			get {
				IElementCollection children = new IElementCollection();
				foreach(IElement node in _Nodes)
					children.Add(node);
				return children;
			}
		}

		public SourceRange Range {
			get { return _Range; }
		}

		public SourceRange FirstRange {
			get { return _Range; }
		}

		public virtual bool IsTypeDeclaration {
			get { return false; }
		}
	}
}

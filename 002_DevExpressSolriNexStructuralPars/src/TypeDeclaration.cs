namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class TypeDeclaration : Member {
		protected TypeDeclaration(string name) : base(null, name) {
		}

		/// <summary>
		/// True when the element is declared directly in this type. Base classes are named in the
		/// tree by type references only; finding their declarations needs the resolver, so
		/// searchBaseClasses adds nothing yet.
		/// </summary>
		public bool Declares(IElement element, bool searchBaseClasses) {
			return element != null && element.Parent == this;
		}

		public override bool IsTypeDeclaration {
			get { return true; }
		}
	}
}

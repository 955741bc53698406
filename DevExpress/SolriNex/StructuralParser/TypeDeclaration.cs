namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class TypeDeclaration : Member {
		protected TypeDeclaration(string name) : base(null, name) {
		}

		/// <summary>
		/// True when the element is declared directly in this type or, with searchBaseClasses, in
		/// one of the base types the resolver finds.
		/// </summary>
		public bool Declares(IElement element, bool searchBaseClasses) {
			if (element == null)
				return false;
			return element.Parent == this || (searchBaseClasses && TypeElementHelper.DescendsFrom(this, element.Parent as ITypeElement));
		}

		public override bool IsTypeDeclaration {
			get { return true; }
		}
	}
}

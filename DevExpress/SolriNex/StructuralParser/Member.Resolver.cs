namespace DevExpress.SolriNex.StructuralParser {
	// The modifiers and the declared type name of a member, as the resolver reads them.
	public abstract partial class Member {
		bool _IsStatic;
		bool _IsAbstract;
		bool _IsVirtual;
		bool _IsNew;
		IExpression _NameQualifier;
		TypeReferenceExpression _Type;

		/// <summary>
		/// The type name the member was declared with ("int", "List&lt;T&gt;"); null for types and
		/// namespaces.
		/// </summary>
		public string MemberType {
			get { return _MemberType; }
		}
		/// <summary>
		/// The declared type as a reference standing under the member, so it resolves in the
		/// member's scope; a dotted name becomes a chain of qualified references, type arguments
		/// ("Dictionary&lt;string, int[]&gt;") its child references, and "[]", "[,]", "?" or "*"
		/// an array, nullable or pointer of the type before it.
		/// </summary>
		public ITypeReferenceExpression Type {
			get {
				if (_Type == null && !string.IsNullOrEmpty(_MemberType)) {
					int position = 0;
					TypeReferenceExpression reference = ReadType(_MemberType, ref position);
					reference.SetParent(this);
					_Type = reference;
				}
				return _Type;
			}
		}
		static TypeReferenceExpression ReadType(string name, ref int position) {
			TypeReferenceExpression reference = null;
			do {
				int start = position;
				while (position < name.Length && "<>,[]?*.".IndexOf(name[position]) < 0)
					position++;
				reference = new TypeReferenceExpression(reference, name.Substring(start, position - start).Trim());
				if (Skip(name, ref position, '<')) {
					do
						reference.AddTypeArgument(ReadType(name, ref position));
					while (Skip(name, ref position, ','));
					Skip(name, ref position, '>');
				}
			} while (Skip(name, ref position, '.'));
			while (true) {
				if (Skip(name, ref position, '[')) {
					int rank = 1;
					while (Skip(name, ref position, ','))
						rank++;
					Skip(name, ref position, ']');
					reference = new TypeReferenceExpression(reference, TypeReferenceType.Array, rank);
				}
				else if (Skip(name, ref position, '?'))
					reference = new TypeReferenceExpression(reference, TypeReferenceType.Nullable, 0);
				else if (Skip(name, ref position, '*'))
					reference = new TypeReferenceExpression(reference, TypeReferenceType.Pointer, 0);
				else
					return reference;
			}
		}
		/// <summary>
		/// Passes the spaces and then the symbol when it comes next.
		/// </summary>
		static bool Skip(string name, ref int position, char symbol) {
			while (position < name.Length && name[position] == ' ')
				position++;
			if (position == name.Length || name[position] != symbol)
				return false;
			position++;
			return true;
		}
		/// <summary>
		/// A copy that reads its declared type reference again from the type name, so the
		/// reference stands under the copy and resolves in its scope.
		/// </summary>
		public override LanguageElement Clone() {
			Member result = (Member)base.Clone();
			if (!string.IsNullOrEmpty(_MemberType))
				result._Type = null;
			return result;
		}
		public IExpression NameQualifier {
			get { return _NameQualifier; }
			set { _NameQualifier = value; }
		}
		public bool IsStatic {
			get { return _IsStatic; }
			set { _IsStatic = value; }
		}
		public bool IsAbstract {
			get { return _IsAbstract; }
			set { _IsAbstract = value; }
		}
		public bool IsVirtual {
			get { return _IsVirtual; }
			set { _IsVirtual = value; }
		}
		public bool IsNew {
			get { return _IsNew; }
			set { _IsNew = value; }
		}
	}
}

/*
 * A CollectionBase list of type parameter constraints, read back through a typed indexer.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class TypeParameterConstraintCollection : CollectionBase, ITypeParameterConstraintCollection {
		public int Add(ITypeParameterConstraint constraint) {
			return List.Add(constraint);
		}
		public ITypeParameterConstraint this[int index] {
			// The cast cannot fail, because Add only accepts ITypeParameterConstraint values.
			get { return (ITypeParameterConstraint)List[index]; }
		}
	}
}

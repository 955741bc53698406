/*
 * Answers the resolver's questions about a compiled method from its runtime class and its
 * attributes.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	// The method kinds as the resolver asks for them.
	abstract partial class LiteMetaDataMethodElement
	{
		public bool IsConstructor
		{
			// The kind is fixed by the class that was created on read or clone, so these answers
			// need no stored flag.
			get { return this is LiteMetaDataConstructorElement || this is LiteMetaDataConstructorPrototype; }
		}
		public bool IsDestructor
		{
			get { return this is LiteMetaDataDestructorElement || this is LiteMetaDataDestructorPrototype || this is LiteMetaDataFinalizerElement || this is LiteMetaDataFinalizerPrototype; }
		}
		public bool HasImplicitVariable
		{
			get { return false; }
		}
		public IBaseVariable ImplicitVariable
		{
			get { return null; }
		}
		/// <summary>
		/// A compiled extension method carries the Extension attribute.
		/// </summary>
		public bool IsExtensionMethod()
		{
			// If Attributes is empty or of another collection type, the cast gives null, the loop
			// ends at once and the result is false. Names are compared case-sensitively against
			// both the full and the short form.
			LiteAttributeElementCollection attributes = Attributes as LiteAttributeElementCollection;
			for (int i = 0; attributes != null && i < attributes.Count; i++)
				if (attributes[i].Name == "System.Runtime.CompilerServices.ExtensionAttribute" || attributes[i].Name == "ExtensionAttribute")
					return true;
			return false;
		}
	}
}

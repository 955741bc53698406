/*
 * Memoizes resolver results in keyed groups, each with an Add, a Contains and a Get: element to
 * type, expression to resolved element, expression to method group, scope and name to module
 * members, element to its modules, and metadata object to element. Check Contains before Get,
 * because what Get returns for a missing key is left to the implementation. Module member reads
 * take a caseSensitive flag that their Add does not.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IResolvingCache {
		void AddElementType(IElement element, IElement type);
		bool ContainsElementType(IElement element);
		IElement GetElementType(IElement element);
		void AddResolvedElement(IExpression expression, IElement element);
		bool ContainsResolvedElement(IExpression expression);
		IElement GetResolvedElement(IExpression expression);
		void AddResolvedMethodGroup(IExpression expression, IElement element);
		bool ContainsResolvedMethodGroup(IExpression expression);
		IElement GetResolvedMethodGroup(IExpression expression);
		void AddModuleMembers(IElement scope, string name, IElementCollection members);
		bool ContainsModuleMembers(IElement scope, string name, bool caseSensitive);
		IElementCollection GetModuleMembers(IElement scope, string name, bool caseSensitive);
		void AddElementModules(IElement element, IElementCollection modules);
		bool ContainsElementModules(IElement element);
		IElementCollection GetElementModules(IElement element);
		void AddMetaDataElement(object metaData, IElement element);
		bool ContainsMetaDataElement(object metaData);
		IElement GetMetaDataElement(object metaData);
		/// <summary>
		/// This is the one lookup with no Add or Contains pair; the cache hands the helper out
		/// itself.
		/// </summary>
		SiblingHelper GetSiblingHelper(IElement element);
	}
}

/*
 * Walks the Parent chain upward, or the Children tree downward, for any element kind. The upward
 * walks start at the element's parent, except GetFile, which tests the element itself first. Every
 * method except GetAllChildren returns null or false on a null element.
 */
using System.Collections.Generic;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The tree walks every element kind shares: full names, ancestors of a kind, descendants.
	/// </summary>
	static class ElementTreeHelper {
		public static string GetFullName(IElement element) {
			if (element == null)
				return null;
			// Enclosing namespace and type names are prepended until the first parent that is
			// neither. For example, field "x" in class "C" in namespace "N" gives "N.C.x". An
			// unnamed parent adds no segment and no dot.
			StringBuilder result = new StringBuilder(element.Name);
			for (IElement parent = element.Parent; parent != null; parent = parent.Parent) {
				if (!(parent is INamespaceElement) && !(parent is ITypeElement))
					break;
				if (!string.IsNullOrEmpty(parent.Name))
					result.Insert(0, parent.Name + ".");
			}
			return result.ToString();
		}
		/// <summary>
		/// The element itself is never returned, only a proper ancestor.
		/// </summary>
		public static T GetParent<T>(IElement element) where T : class {
			for (IElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
				if (parent is T)
					return (T)(object)parent;
			return null;
		}
		public static IElement GetParent(IElement element, LanguageElementType elementType, LanguageElementType otherElementType) {
			for (IElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
				if (parent.ElementType == elementType || parent.ElementType == otherElementType)
					return parent;
			return null;
		}
		/// <summary>
		/// An element is not parented by itself.
		/// </summary>
		public static bool IsParentedBy(IElement element, IElement ancestor) {
			if (ancestor == null)
				return false;
			for (IElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
				if (parent == ancestor)
					return true;
			return false;
		}
		/// <summary>
		/// Yields every descendant lazily, depth-first, each parent before its children.
		/// </summary>
		public static IEnumerable<IElement> GetAllChildren(IElement element) {
			foreach (IElement child in element.Children) {
				yield return child;
				foreach (IElement nested in GetAllChildren(child))
					yield return nested;
			}
		}
		/// <summary>
		/// The file the element lies in: the nearest source file among the element and its
		/// ancestors.
		/// </summary>
		public static ISourceFile GetFile(IElement element) {
			for (IElement current = element; current != null; current = current.Parent)
				if (current is ISourceFile)
					return (ISourceFile)current;
			return null;
		}
	}
}

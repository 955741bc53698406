using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Specialized filter, which gets declaration of all local variables and names.
    /// </summary>
    public class LocalNameFilter : IElementFilter
    {
        private SourceRange _Range;

        /// <summary>
        /// Initializes a new instance of the LocalNameFilter class with range where to find elements.
        /// </summary>
        public LocalNameFilter(SourceRange range)
        {
            _Range = range; 
        }

        // IElementFilter implementation
        public bool Apply(IElement element)
        {
            if (element == null) return false;
            // Only the element's first range has to lie inside the filter range; its later parts
            // may extend past it.
            if (!_Range.Contains(element.FirstRange)) return false;

            if (element is BaseVariable) return true;

            if (element.ElementType != LanguageElementType.ElementReferenceExpression &&
                element.ElementType != LanguageElementType.MethodReferenceExpression)
                return false;

            // A reference with no source (for example "x" rather than "a.x") is a local name;
            // qualified member accesses are rejected.
            IReferenceExpression reference = (IReferenceExpression)element;
            return (reference.Source == null);
        }

        public bool SkipChildren(IElement element)
        {
            return false;
        }
    }
}

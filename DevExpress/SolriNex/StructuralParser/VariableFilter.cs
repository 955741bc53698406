/*
 * Element filter that accepts elements of kind Variable or InitializedVariable, or any
 * IBaseVariable. It never skips children while walking, and it applies itself to a collection
 * through ElementCollector.CollectElements.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class VariableFilter : ElementFilterBase
    {
        public VariableFilter()
            : base()
        {
        }

        #region IElementFilter implementation

        public override bool Apply(IElement element)
        {
            if (element == null) return false;
            return element.ElementType == LanguageElementType.Variable ||
                element.ElementType == LanguageElementType.InitializedVariable ||
                element is IBaseVariable;
        }

        public override bool SkipChildren(IElement element)
        {
            return false;
        }

        #endregion

        public override IElementCollection Apply(IElementCollection elements)
        {
            return ElementCollector.CollectElements(elements, this);
        }
    }
}

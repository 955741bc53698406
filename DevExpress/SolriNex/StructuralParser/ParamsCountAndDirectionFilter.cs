/*
 * Checks a member against the argument list in two stages: the parameter count first, then the
 * parameter directions. A member that fails the count is rejected without the direction check.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class ParamsCountAndDirectionFilter : ElementFilterBase {
		IExpressionCollection _Arguments;
		IElementFilter _ParamsCountFilter;
		IElementFilter _ParamsDirectionFilter;


		public ParamsCountAndDirectionFilter(IExpressionCollection arguments) {
			this._Arguments = arguments;
			_ParamsCountFilter = new ParamsCountFilter(arguments);
			_ParamsDirectionFilter = new ParamsDirectionFilter(arguments);
		}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			bool leave = _ParamsCountFilter.Apply(element);
			if(!leave)
				return false;
			// For Basic and C++ the direction check is skipped, so a direction mismatch does not
			// reject a member whose count fits.
			if(ParserServices.LanguageService.IsBasic || ParserServices.LanguageService.IsCPlusPlus)
				return true;
			return _ParamsDirectionFilter.Apply(element);
		}
	}

}

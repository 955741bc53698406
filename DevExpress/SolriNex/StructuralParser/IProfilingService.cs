using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Times named tasks, such as resolving one expression, when profiling is on.
	/// </summary>
	public interface IProfilingService {
		bool NeedProfileResolving { get; }
		IProfilingTask StartTask(string name);
		void EndTask(IProfilingTask task);
	}
}

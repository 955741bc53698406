/*
 * A profiling task that is IDisposable, so a using block can bound it.
 */
namespace DevExpress.SolriNex.Common {
	public interface IProfilingTask : System.IDisposable {

	}
}

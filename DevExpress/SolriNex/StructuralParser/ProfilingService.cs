using System.Diagnostics;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Times tasks with a stopwatch and writes each one's name and duration to the trace
	/// listeners; resolve profiling is off until NeedProfileResolving is set.
	/// </summary>
	public class ProfilingService : IProfilingService {
		bool _NeedProfileResolving;

		class Task : IProfilingTask {
			public readonly string Name;
			public readonly Stopwatch Watch = Stopwatch.StartNew();
			public Task(string name) {
				Name = name;
			}
			public void Dispose() {
				Watch.Stop();
			}
		}
		public bool NeedProfileResolving {
			get { return _NeedProfileResolving; }
			set { _NeedProfileResolving = value; }
		}
		public IProfilingTask StartTask(string name) {
			return new Task(name);
		}
		public void EndTask(IProfilingTask task) {
			Task timed = task as Task;
			if (timed == null)
				return;
			timed.Dispose();
			Trace.WriteLine(timed.Name + ": " + timed.Watch.ElapsedMilliseconds + " ms");
		}
	}
}

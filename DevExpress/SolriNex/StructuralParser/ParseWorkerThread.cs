/*
 * Loads the models of queued assembly references, with their scope options, one at a time on a
 * single background thread in arrival order. The first AddReference call creates the thread, and
 * it then loops for the life of the process. AddReference and the worker share the queue and the
 * busy flag under a lock on the queue. The worker waits on that lock while the queue is empty and
 * runs each load outside it, so callers can keep adding.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DevExpress.DXCore.MetaData;
using DevExpress.SolriNex.Diagnostics.Parser;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Reads newly referenced assemblies on a background thread, in the order they were added.
	/// </summary>
	public class ParseWorkerThread {
		static readonly ParseWorkerThread _Instance = new ParseWorkerThread();
		Queue<KeyValuePair<AssemblyReference, ScopeOptions>> _Queue = new Queue<KeyValuePair<AssemblyReference, ScopeOptions>>();
		Thread _Thread;
		bool _Busy;

		public static ParseWorkerThread Instance {
			get { return _Instance; }
		}
		/// <summary>
		/// True while an added assembly is still waiting or being read.
		/// </summary>
		public bool IsParsing {
			get {
				lock (_Queue)
					return _Busy || _Queue.Count > 0;
			}
		}
		public void AddReference(AssemblyReference reference, ScopeOptions options) {
			lock (_Queue) {
				_Queue.Enqueue(new KeyValuePair<AssemblyReference, ScopeOptions>(reference, options));
				if (_Thread == null) {
					_Thread = new Thread(Run);
					_Thread.IsBackground = true;
					_Thread.Start();
				}
				// Wakes the worker if it is waiting on an empty queue.
				Monitor.Pulse(_Queue);
			}
		}
		void Run() {
			while (true) {
				KeyValuePair<AssemblyReference, ScopeOptions> item;
				lock (_Queue) {
					_Busy = false;
					while (_Queue.Count == 0)
						Monitor.Wait(_Queue);
					item = _Queue.Dequeue();
					// Set under the same lock as the dequeue, so IsParsing never sees an empty
					// queue before the taken item is marked busy.
					_Busy = true;
				}
				try {
					AssemblyModelBase model = item.Key.AssemblyModel;
					if (model != null)
						model.LoadIfNeeded(item.Value);
				}
				catch (Exception ex) {
					// A failed load is logged, and the loop goes on to the next item.
					Log.SendException(ex);
				}
			}
		}
	}
}

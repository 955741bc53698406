using System;
using System.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Core
{
	/// <summary>
	/// Sends messages, with the stack that sent them, to the trace listeners.
	/// </summary>
	public static class Log
	{
		public static void SendErrorWithStackTrace(string message)
		{
			Trace.TraceError(message + Environment.NewLine + new StackTrace(1, false));
		}

		public static void SendWarningWithStackTrace(string message)
		{
			Trace.TraceWarning(message + Environment.NewLine + new StackTrace(1, false));
		}
	}
}

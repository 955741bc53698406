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

		public static void SendException(Exception e)
		{
			Trace.TraceError(e.ToString());
		}

		public static void SendException(string message, Exception e)
		{
			Trace.TraceError(message + e);
		}

		/// <summary>
		/// Sends at once, without queuing behind other messages; the trace listeners do so anyway.
		/// </summary>
		public static void SendExceptionSync(Exception e)
		{
			SendException(e);
		}
	}
}

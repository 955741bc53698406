using System;
using System.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Parser
{
	/// <summary>
	/// Reports exceptions the parser caught and went on from to the trace listeners.
	/// </summary>
	public static class Log
	{
		public static void SendException(Exception ex)
		{
			Trace.TraceError(ex.ToString());
		}
	}
}

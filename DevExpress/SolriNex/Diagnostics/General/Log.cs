using System.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.General
{
	/// <summary>
	/// Messages for the trace listeners.
	/// </summary>
	public static class Log
	{
		public static void SendMsg(string message)
		{
			Trace.WriteLine(message);
		}
	}
}

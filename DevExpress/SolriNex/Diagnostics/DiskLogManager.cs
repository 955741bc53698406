using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.Diagnostics
{
	/// <summary>
	/// Named logs on disk: each name is a text file in the temp folder, written as lines arrive.
	/// </summary>
	public static class DiskLogManager
	{
		static readonly Dictionary<string, StreamWriter> _Logs = new Dictionary<string, StreamWriter>();

		public static void SendLine(string logName, string line)
		{
			lock (_Logs)
			{
				StreamWriter writer;
				if (!_Logs.TryGetValue(logName, out writer))
					_Logs[logName] = writer = new StreamWriter(Path.Combine(Path.GetTempPath(), logName + ".log"), true);
				writer.WriteLine(line);
			}
		}

		public static void Flush(string logName)
		{
			lock (_Logs)
			{
				StreamWriter writer;
				if (_Logs.TryGetValue(logName, out writer))
					writer.Flush();
			}
		}
	}
}

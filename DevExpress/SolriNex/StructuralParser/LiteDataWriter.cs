using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Writes lite elements to a stream, naming each file of their locations by its index in a
	/// table; WriteTable puts the table (the file paths) on its own writer, to go ahead of the
	/// elements.
	/// </summary>
	class LiteDataWriter : BinaryWriter
	{
		BinaryWriter _TableWriter;
		List<string> _Files = new List<string>();

		public LiteDataWriter(Stream output, BinaryWriter tableWriter)
			: base(output)
		{
			_TableWriter = tableWriter;
		}

		public void WriteFile(ISourceFile file)
		{
			int index = _Files.IndexOf(file.Name);
			if (index < 0)
			{
				index = _Files.Count;
				_Files.Add(file.Name);
			}
			Write(index);
		}

		public void WriteTable()
		{
			_TableWriter.Write(_Files.Count);
			foreach (string path in _Files)
				_TableWriter.Write(path);
			_TableWriter.Flush();
		}
	}
}

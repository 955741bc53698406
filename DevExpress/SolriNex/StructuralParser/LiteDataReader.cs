using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Reads lite elements that a LiteDataWriter wrote. ReadTable reads the file table first; each
	/// path becomes the project's file of that path, else the given file of that name, else a new
	/// file, one object per path.
	/// </summary>
	class LiteDataReader : BinaryReader
	{
		BinaryReader _TableReader;
		ProjectElement _Project;
		ISourceFileCollection _Files;
		List<SourceFile> _Table = new List<SourceFile>();

		public LiteDataReader(Stream input, BinaryReader tableReader, ProjectElement project)
			: this(input, tableReader, project, null)
		{
		}

		public LiteDataReader(Stream input, BinaryReader tableReader, ProjectElement project, ISourceFileCollection files)
			: base(input)
		{
			_TableReader = tableReader;
			_Project = project;
			_Files = files;
		}

		SourceFile GetFile(string path)
		{
			SourceFile result = _Project == null ? null : _Project.FindDiskFile(path);
			for (int i = 0; result == null && _Files != null && i < _Files.Count; i++)
				if (String.Compare(_Files[i].Name, path, StringComparison.OrdinalIgnoreCase) == 0)
					result = _Files[i] as SourceFile;
			return result != null ? result : new SourceFile(path);
		}

		public void ReadTable()
		{
			int count = _TableReader.ReadInt32();
			for (int i = 0; i < count; i++)
				_Table.Add(GetFile(_TableReader.ReadString()));
		}

		public SourceFile ReadFile()
		{
			return _Table[ReadInt32()];
		}
	}
}

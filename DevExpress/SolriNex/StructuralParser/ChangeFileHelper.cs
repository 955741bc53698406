/*
 * Replaces the text at a set of source ranges in a file and reports where each replaced range ends
 * up. ChangeFile prefers the document the parser services hold for the path. It queues one replace
 * per range, applies them all together and reads each bound range back. If no document is found,
 * the file on disk is changed instead: it is read with its detected encoding, edited by the string
 * service and written back with that encoding once any read-only attribute is cleared.
 * UpdateRanges copies new ranges into a file range collection by index.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser
{
	public class ChangeFileHelper
	{
		/// <summary>
		/// Clears only the read-only bit and keeps the other attributes, so StreamWriter can open
		/// the file for overwriting. Refresh reloads the cached FileInfo state.
		/// </summary>
		private static void MakeFileWritableIfNeeded(string path)
		{
			FileInfo fileInfo = new FileInfo(path);
			FileAttributes currentAttributes = fileInfo.Attributes;
			if ((currentAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				fileInfo.Attributes = fileInfo.Attributes & (~FileAttributes.ReadOnly);
				fileInfo.Refresh();
			}
		}

		// Uses appropriate encoding.
		private static string ReadFile(string path, out Encoding encoding)
		{
			encoding = Encoding.Default;
			if (path == null || path.Length == 0)
				return string.Empty;

			string text = string.Empty;

			// StreamReader detectes encoding for Unicode and UTF-8; a file with no mark is UTF-8
			// without one
			using (StreamReader sr = new StreamReader(path, new UTF8Encoding(false), true))
			{
				text = sr.ReadToEnd();
				// StreamReader detects the encoding during the first read, so CurrentEncoding is
				// read after ReadToEnd. SaveFile reuses it so the file keeps its encoding.
				encoding = sr.CurrentEncoding;
			}

			return text;
		}

		private static void SaveFile(string path, string text, Encoding encoding)
		{
			// Empty text is never written, so the file is left as it was rather than truncated.
			if (path == null || path.Length == 0 || text == null || text.Length == 0)
				return;

			MakeFileWritableIfNeeded(path);

			using (StreamWriter sw = new StreamWriter(path, false, encoding))
			{
				sw.Write(text);
			}
		}

		private static IDocument GetTextDocument(string path)
		{
			if (path == null || path.Length == 0)
				return null;

			IDocument document = ParserServices.DocumentServices.GetIDocumentImplementor(path);
			if (document != null)
				return document;

			return null;
		}

		private static string[] ToStrings(object[] values)
		{
			if (values == null || values.Length == 0)
				return new string[0];

			string[] strings = new string[values.Length];
			for (int i = 0; i < strings.Length; ++i)
			{
				strings[i] = (string)values[i];
			}

			return strings;
		}

		// All calculations in source method are based on highest-level new ranges.
		private static void ChangeTextDocument(IDocument document, SourceRange[] ranges, string text, out SourceRange[] newRanges)
		{
			newRanges = null;

			if (ranges == null || ranges.Length == 0)
				return;
			if (text == null)
				text = string.Empty;

			// FillArray builds one expansion per range from text, and the array overload then
			// pairs them by index.
			string[] expansions = ParserServices.StringService.FillArray(text, ranges.Length);

			ChangeTextDocument(document, ranges, expansions, out newRanges);
		}

		// All calculations in source method are based on highest-level new ranges.
		private static void ChangeTextDocument(IDocument document, SourceRange[] ranges, string[] expansions, out SourceRange[] newRanges)
		{
			newRanges = null;

			// ranges and expansions must not be null
			if (document == null || ranges == null || ranges.Length == 0 ||
				expansions == null || expansions.Length == 0 || ranges.Length != expansions.Length)
				return;

			ArrayList list = new ArrayList();

			int count = ranges.Length;

			// Queue the replacement
			for (int i = 0; i < count; ++i)
			{
				// Each replace is bound before ApplyQueuedEdits so that BoundRange can be read
				// afterwards as the range of the new text. RemoveBinding releases it once the
				// range has been copied.
				QueuedReplace replace = document.QueueReplace(ranges[i], expansions[i]);
				replace.BindToCode(document);
				list.Add(replace);
			}
			
			document.ApplyQueuedEdits();

			count = list.Count;
			newRanges = new SourceRange[count];
			for (int i = 0; i < count; ++i)
			{
				QueuedReplace replace = (QueuedReplace)list[i];
				newRanges[i] = new SourceRange(replace.BoundRange);
				replace.RemoveBinding();
			}
		}

		private static void UpdateRanges(FileSourceRangeCollection fileRanges, SourceRange[] newFileRanges)
		{
			// On a length mismatch every range is left unchanged; otherwise ranges are paired by
			// index.
			if (fileRanges.Count != newFileRanges.Length)
				return;

			for (int i = 0; i < fileRanges.Count; ++i)
				fileRanges[i].Range = newFileRanges[i];
		}
        #region ChangeFileOnDisk
		public static void ChangeFileOnDisk(string path, SourceRange[] ranges, string text)
		{
			SourceRange[] dummy;
			ChangeFileOnDisk(path, ranges, text, out dummy);
		}
        #endregion ChangeFileOnDisk

        #region ChangeFileOnDisk
		public static void ChangeFileOnDisk(string path, SourceRange[] ranges, string text, out SourceRange[] newRanges)
		{
			Encoding encoding;
			string fileText = ReadFile(path, out encoding);
			fileText = ParserServices.StringService.SetText(fileText, ranges, text, out newRanges);
			SaveFile(path, fileText, encoding);
		}

        #endregion ChangeFileOnDisk

        #region ChangeFile
		public static void ChangeFile(string path, SourceRange[] ranges, string text)
		{
			SourceRange[] dummy;
			ChangeFile(path, ranges, text, out dummy);
		}
        #endregion ChangeFile

        #region ChangeFile
		/// <summary>
		/// Null or empty ranges return with newRanges null. Null text becomes empty, so the
		/// contents of each range are removed.
		/// </summary>
		public static void ChangeFile(string path, SourceRange[] ranges, string text, out SourceRange[] newRanges)
		{
			newRanges = null;

			if (ranges == null || ranges.Length == 0)
				return;

			if (text == null)
				text = string.Empty;

			IDocument document = GetTextDocument(path);

			if (document != null)
				ChangeTextDocument(document, ranges, text, out newRanges);
			else
				ChangeFileOnDisk(path, ranges, text, out newRanges);
		}
        #endregion ChangeFile
    }
}

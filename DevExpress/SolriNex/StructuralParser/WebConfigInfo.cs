using System;
using System.IO;
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What a project's web.config tells the symbol cache: the tag prefixes registered under
	/// system.web/pages/controls.
	/// </summary>
	public class WebConfigInfo {
		const string STR_WebConfig = "web.config";
		TagPrefixInfoDictionary _TagPrefixes = new TagPrefixInfoDictionary();

		/// <summary>
		/// Reads the web.config beside the project file; null when there is none.
		/// </summary>
		public static WebConfigInfo Create(ProjectElement project) {
			if (project == null || String.IsNullOrEmpty(project.FilePath))
				return null;
			string path = project.GetFullPath(STR_WebConfig);
			if (!File.Exists(path))
				return null;
			WebConfigInfo result = new WebConfigInfo();
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			foreach (XmlElement add in doc.SelectNodes("/configuration/system.web/pages/controls/add")) {
				TagPrefixInfo info = new TagPrefixInfo();
				info.Name = add.GetAttribute("tagPrefix");
				info.Namespace = add.GetAttribute("namespace");
				info.Assembly = add.GetAttribute("assembly");
				if (info.Name.Length > 0 && info.Namespace.Length > 0)
					result._TagPrefixes.AddTagPrefix(info);
			}
			return result;
		}
		public static bool IsWebConfigFile(SourceFile file) {
			return file != null && file.Name != null && String.Compare(Path.GetFileName(file.Name), STR_WebConfig, true) == 0;
		}
		public TagPrefixInfoDictionary TagPrefixes {
			get { return _TagPrefixes; }
		}
	}
}

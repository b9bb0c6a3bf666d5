/*
 * Holds seven analysis and display settings of the standalone duplicate-code tool, each with a
 * default kept in a constant. The constructor applies those defaults through ResetToDefaults, and
 * the same constants feed the DefaultValue attributes. Defaults written by the serializer and
 * defaults applied on load therefore always agree. LoadOptions and SaveOptions move the object to
 * and from one XML file. ToDuplicateCodeOptions and FromDuplicateCodeOptions copy every field
 * across, so a new setting must be added to the constants, ResetToDefaults and both conversions.
 */
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode {
	/// <summary>
	/// Settings of the standalone duplicate-code tool, persisted as XML in the ZenmeRix settings
	/// folder and converted to and from DuplicateCodeOptions.
	/// </summary>
	public class StandAloneDuplicateCodeOptions {
		/// <summary>
		/// Only a file name; GetOptionsPath joins it with the settings folder.
		/// </summary>
		const string STR_OptionsFileName = "DuplicateCodeAppOptions.xml";
		const DuplicateCodeAnalysisBlockLevel DefaultAnalysisLevel = DuplicateCodeAnalysisBlockLevel.ProcedureAndMethod;
		const bool BoolDefaultShowProjects = false;
		const bool BoolDefaultShowFiles = false;
		const bool BoolDefaultUseExtendedClustersView = true;
		const bool BoolDefaultSyncScrollBars = true;
		const bool BoolDefaultShowLog = false;
		const CodeViewOrientation DefaultCodeViewOrientation = CodeViewOrientation.Vert;
		/// <summary>
		/// XmlSerializer also builds instances through this constructor, so any element missing
		/// from the file keeps its default.
		/// </summary>
		public StandAloneDuplicateCodeOptions() {
			ResetToDefaults();
		}
		/// <summary>
		/// Falls back to a bare file name, resolved against the current directory, when ZenmeRixPaths
		/// has no instance.
		/// </summary>
		static string GetOptionsPath() {
			ZenmeRixPaths CorePaths = ZenmeRixPaths.GetInstance();
			if (CorePaths == null)
				return STR_OptionsFileName;
			return Path.Combine(CorePaths.SettingsPreferredPath, STR_OptionsFileName);
		}
		public void ResetToDefaults() {
			AnalysisLevel = DefaultAnalysisLevel;
			ShowProjects = BoolDefaultShowProjects;
			ShowFiles = BoolDefaultShowFiles;
			UseExtendedClustersView = BoolDefaultUseExtendedClustersView;
			SyncScrollBars = BoolDefaultSyncScrollBars;
			ShowLog = BoolDefaultShowLog;
			CodeViewOrientation = DefaultCodeViewOrientation;
		}
		/// <summary>
		/// XmlSerializer omits an element whose value equals its DefaultValue, for example ShowLog
		/// set to false; on load the constructor restores that same value.
		/// </summary>
		[XmlElement, DefaultValue(DefaultAnalysisLevel)]
		public DuplicateCodeAnalysisBlockLevel AnalysisLevel { get; set; }
		[XmlElement, DefaultValue(BoolDefaultShowProjects)]
		public bool ShowProjects { get; set; }
		[XmlElement, DefaultValue(BoolDefaultShowFiles)]
		public bool ShowFiles { get; set; }
		[XmlElement, DefaultValue(BoolDefaultUseExtendedClustersView)]
		public bool UseExtendedClustersView { get; set; }
		[XmlElement, DefaultValue(BoolDefaultSyncScrollBars)]
		public bool SyncScrollBars { get; set; }
		[XmlElement, DefaultValue(BoolDefaultShowLog)]
		public bool ShowLog { get; set; }
		[XmlElement, DefaultValue(DefaultCodeViewOrientation)]
		public CodeViewOrientation CodeViewOrientation { get; set; }
		public DuplicateCodeOptions ToDuplicateCodeOptions() {
			DuplicateCodeOptions CodeOptions = new DuplicateCodeOptions();
			CodeOptions.AnalysisLevel = AnalysisLevel;
			CodeOptions.ShowProjects = ShowProjects;
			CodeOptions.ShowFiles = ShowFiles;
			CodeOptions.UseExtendedClustersView = UseExtendedClustersView;
			CodeOptions.SyncScrollBars = SyncScrollBars;
			CodeOptions.ShowLog = ShowLog;
			CodeOptions.CodeViewOrientation = CodeViewOrientation;
			return CodeOptions;
		}
		/// <summary>
		/// The new instance starts from defaults and is then overwritten field by field; passing
		/// null throws when the first property is read.
		/// </summary>
		public static StandAloneDuplicateCodeOptions FromDuplicateCodeOptions(DuplicateCodeOptions options) {
			StandAloneDuplicateCodeOptions Result = new StandAloneDuplicateCodeOptions();
			Result.AnalysisLevel = options.AnalysisLevel;
			Result.ShowProjects = options.ShowProjects;
			Result.ShowFiles = options.ShowFiles;
			Result.UseExtendedClustersView = options.UseExtendedClustersView;
			Result.SyncScrollBars = options.SyncScrollBars;
			Result.ShowLog = options.ShowLog;
			Result.CodeViewOrientation = options.CodeViewOrientation;
			return Result;
		}
		/// <summary>
		/// A missing file yields defaults; an existing file with invalid content makes Deserialize
		/// throw, and the exception is not caught here.
		/// </summary>
		public static StandAloneDuplicateCodeOptions LoadOptions() {
			string path = GetOptionsPath();
			if (!File.Exists(path))
				return new StandAloneDuplicateCodeOptions();
			using (FileStream ReadStream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
				XmlSerializer Serializer = new XmlSerializer(typeof(StandAloneDuplicateCodeOptions));
				return (StandAloneDuplicateCodeOptions)Serializer.Deserialize(ReadStream);
			}
		}
		public static void SaveOptions(StandAloneDuplicateCodeOptions options) {
			string path = GetOptionsPath();
			// FileMode.OpenOrCreate does not truncate, so deleting first keeps the bytes of a
			// longer old file from trailing the new XML.
			if (File.Exists(path))
				File.Delete(path);
			using (FileStream WriteStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write)) {
				XmlSerializer Serializer = new XmlSerializer(typeof(StandAloneDuplicateCodeOptions));
				Serializer.Serialize(WriteStream, options);
			}
		}
		public void Save() {
			SaveOptions(this);
		}
	}
}

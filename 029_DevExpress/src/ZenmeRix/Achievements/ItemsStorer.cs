/*
 * Stores lists of items as XML files under a work folder. Each storer names a subfolder and a
 * file; saving creates any missing folders, and loading never does. On save, each item writes
 * itself inside one items root element, and on load, items are read one after another until the
 * reader reaches the end. The settings storer fixes the subfolder as Settings, and the category,
 * criteria and level storers each fix a file name; the level storer can also save and load at a
 * path the caller gives.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Achievements {
	/// <summary>
	/// The new() constraint lets LoadElements create a blank item before each Read fills it.
	/// </summary>
	public abstract class ItemsStorer<T> where T : IReadWriteItem, new() {
		string _WorkFolder;
		public abstract string SubFolderName { get; }
		public abstract string FileName { get; }
		public ItemsStorer(string workFolder) {
			_WorkFolder = workFolder;
		}
		private XmlWriter OpenWriter(string file) {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = System.Text.Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.CloseOutput = true;
			return XmlWriter.Create(file, settings);
		}
		/// <summary>
		/// Appends SubFolderName only when it is set. Returns false only when the folder is missing
		/// and createFolders is false; otherwise it creates the folder and reports whether it now
		/// exists.
		/// </summary>
		private bool TryGetTargetFolder(bool createFolders, out string targetFolder) {
			targetFolder = _WorkFolder;
			if (!string.IsNullOrEmpty(SubFolderName))
				targetFolder = Path.Combine(targetFolder, SubFolderName);
			if (Directory.Exists(targetFolder))
				return true;
			if (!createFolders)
				return false;
			DirectoryInfo directory = Directory.CreateDirectory(targetFolder);
			return (directory != null) && (directory.Exists);
		}
		private bool TryGetTargetFile(bool createFolders, out string targetFilePath) {
			targetFilePath = string.Empty;
			string targetFolder;
			if (!TryGetTargetFolder(createFolders, out targetFolder))
				return false;
			targetFilePath = Path.Combine(targetFolder, FileName);
			return true;
		}
		string[] GetTargetFiles() {
			string targetFolder;
			if (!TryGetTargetFolder(false, out targetFolder))
				return new string[0];
			return Directory.GetFiles(targetFolder, "*", SearchOption.TopDirectoryOnly);
		}
		/// <summary>
		/// With null items or an empty path, the method returns before opening a writer, so any
		/// existing file is left as it is. Otherwise it writes a declaration and an items root
		/// holding each non-null item.
		/// </summary>
		protected void SaveElements(IEnumerable<T> items, string filePath) {
			if (items == null)
				return;
			if (string.IsNullOrEmpty(filePath))
				return;
			// Because CloseOutput is set, disposing the writer also closes the file.
			using (XmlWriter writer = OpenWriter(filePath)) {
				writer.WriteStartDocument();
				writer.WriteStartElement("items");
				foreach (T item in items)
					if (item != null)
						item.Write(writer);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}
		protected List<T> LoadElements(string filePath) {
			List<T> items = new List<T>();
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
				return items;
			// Any exception while reading is swallowed, so a broken file yields the items read
			// before the failure, or an empty list.
			try {
				using (XmlTextReader textReader = new XmlTextReader(filePath)) {
					// A null resolver stops the reader from resolving external resources that the
					// document refers to.
					textReader.XmlResolver = null;
					// Each pass creates a new item and keeps it only if Read returns true. The
					// loop ends only at EOF, so each Read must advance the reader, or the loop
					// never finishes.
					while (!textReader.EOF) {
						T item = new T();
						if (item.Read(textReader))
							items.Add(item);
					}
				}
			} catch {
			}
			return items;
		}
		protected void SaveElements(IEnumerable<T> items) {
			string filePath;
			if (TryGetTargetFile(true, out filePath))
				SaveElements(items, filePath);
		}
		/// <summary>
		/// Returns null, not an empty list, when the folder is missing, because folders are not
		/// created here. An existing folder that lacks the file gives an empty list.
		/// </summary>
		protected IEnumerable<T> LoadElements() {
			string filePath;
			if (TryGetTargetFile(false, out filePath))
				return LoadElements(filePath);
			return null;
		}
	}
	public abstract class CustomSettingsStorer<T> : ItemsStorer<T> where T : IReadWriteItem, new() {
		public CustomSettingsStorer(string rootFolder)
			: base(rootFolder) { }
		/// <summary>
		/// The name is fixed, so every settings storer under one root shares the same Settings
		/// subfolder and differs only by FileName.
		/// </summary>
		public string SettingsFolder { get { return "Settings"; } }
		public override string SubFolderName { get { return SettingsFolder; } }
	}
	public class CategoryInfoStorer : CustomSettingsStorer<CategoryInfo> {
		public CategoryInfoStorer(string rootFolder)
			: base(rootFolder) { }
		public void SaveCategories(IEnumerable<CategoryInfo> categories) {
			SaveElements(categories);
		}
		public IEnumerable<CategoryInfo> LoadCategories() {
			return LoadElements();
		}
		public override string FileName {
			get { return "Categories.xml"; }
		}
	}
	public class CriteriaInfoStorer : CustomSettingsStorer<CriteriaInfo> {
		public CriteriaInfoStorer(string rootFolder)
			: base(rootFolder) { }
		public void SaveCriteries(IEnumerable<CriteriaInfo> criteries) {
			SaveElements(criteries);
		}
		public IEnumerable<CriteriaInfo> LoadCriteries() {
			return LoadElements();
		}
		public override string FileName {
			get { return "Criteries.xml"; }
		}
	}
	public class LevelInfoStorer : CustomSettingsStorer<LevelInfo> {
		public LevelInfoStorer(string rootFolder)
			: base(rootFolder) { }
		public void SaveLevels(IEnumerable<LevelInfo> levels) {
			SaveElements(levels);
		}
		public IEnumerable<LevelInfo> LoadLevels() {
			return LoadElements();
		}
		public void SaveLevels(IEnumerable<LevelInfo> levels, string filePath) {
			SaveElements(levels, filePath);
		}
		public IEnumerable<LevelInfo> LoadLevels(string filePath) {
			return LoadElements(filePath);
		}
		public override string FileName {
			get { return "Levels.xml"; }
		}
	}
}

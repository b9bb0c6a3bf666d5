/*
 * One category of the settings tree, owning its pages, which the page indexer creates on demand.
 * Store with a null writer makes sure the category's directory exists under
 * SettingsManager.SettingsPath and writes each page to its own file from
 * SettingsManager.GetXmlWriterContainer. Store with a writer writes every page into that one
 * writer. Each page is preceded by the marker comment that Page.GetPageData requires as the first
 * node it reads.
 */
using System.ComponentModel;
using System.Xml;
using System.IO;
using DevExpress.CodeRush.Diagnostics.Core;
namespace DevExpress.CodeRush.Core.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Category : ISettingNode {
		private string _Name;

		private ISettingNodeList<Page> _Pages;
		
		public Category() { }
		public Category(string name) {
			_Name = name;
		}
		private void CreateCategoryDirectoryIfNeeded() {
			string categoryDir = Settings.GetCategoryName(Name);
			string path = Path.Combine(SettingsManager.SettingsPath, categoryDir);
			// The Demand throws a SecurityException if read/write access to the directory is not
			// granted, before any directory is created.
			System.Security.Permissions.FileIOPermission permissions = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.Read | System.Security.Permissions.FileIOPermissionAccess.Write, path);
			permissions.Demand();
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}
		public ISettingNodeList<Page> Pages {
			get {
				if(_Pages == null) {
					_Pages = new ISettingNodeList<Page>();
				}
				return _Pages;
			}
		}
		public void Store(XmlTextWriter writer) {
			if (writer == null) {
				CreateCategoryDirectoryIfNeeded();
				foreach (Page page in Pages) {
					using (XmlTextWriterContainer twc = SettingsManager.GetXmlWriterContainer(Name, page.Name)) {
						twc.Writer.WriteComment("This is a ZenmeRix settings file");
						page.Store(twc.Writer);
					}
				}
			}
			else {
				foreach (Page page in Pages) {
					writer.WriteComment("This is a ZenmeRix settings file");
					page.Store(writer);
				}
			}
		}
		/// <summary>
		/// The reader is ignored; the ISettingNodeList indexer calls this to create a missing
		/// category by name.
		/// </summary>
		public ISettingNode Get(XmlReader reader, string name) {
			return new Category(name);
		}
		public string Name {
			get { return _Name; } 
			set { _Name = value; } 
		}
	}
}

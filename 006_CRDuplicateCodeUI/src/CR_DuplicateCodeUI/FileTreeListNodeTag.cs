using System.IO;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// Tree node tag for a file that clusters are grouped under: shows the file's name, with the
	/// state image of its language (as a duplicate's node does).
	/// </summary>
	public class FileTreeListNodeTag : ZenmeRixAbstactTreeListNodeTag {
		readonly string _FilePath;

		public FileTreeListNodeTag(TreeListNode treeNode, string filePath)
			: base(treeNode) {
			_FilePath = filePath;
		}

		public override string DisplayText {
			get { return Path.GetFileName(_FilePath); }
		}
		public override int StateImageIndex {
			get {
				switch (ParserLanguage.FromFileExtension(Path.GetExtension(_FilePath))) {
					case ParserLanguageID.CSharp: return 279;
					case ParserLanguageID.VisualBasic: return 280;
					default: return 193;
				}
			}
		}
		public string FilePath { get { return _FilePath; } }
	}
}

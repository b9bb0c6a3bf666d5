/*
 * Declares delegates for code-browser navigation and page-history updates, plus interfaces shared
 * across the UI. Both initiator interfaces accept a metadata item through SelectObject. The
 * analyze initiator also lists assemblies and resolves an unresolved item against an assembly
 * path. The search initiator receives symbols with two upper-case-letter name caches. Descriptors
 * pair a name with a token, and the metadata variant adds a parent token.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
	public delegate void CodeBrowserNavigatingEventHandler(object sender, CodeBrowserNavigatingEventArgs e);
	public delegate void PageHistoryUpdateEventHandler();
	public interface IAnalyzeInitiator {
		void SelectObject(IMetaDataInfo info);
		IEnumerable<IAssemblyInfo> GetAssemblyInfos();
		IMetaDataInfo GetResolvedInfo(IMetaDataInfo unresolvedInfo, string assemblyPath);
	}
	public interface ISearchInitiator {
		void SelectObject(IMetaDataInfo info);
		void UpdateSymbols(Symbols symbols, DevExpress.CodeRush.UserControls.UpperCaseLettersCache nameCache, DevExpress.CodeRush.UserControls.UpperCaseLettersCache fullNameCache);
	}
	public interface IDescriptor {
		string Name { get; set; }
		int Token { get; set; }
	}
	public interface IMetaDataDescriptor : IDescriptor {
		int ParentToken { get; set; }
	}
	public interface IAnalyzedNode {
		void AddChild(TreeNode child);
		int ImageIndex { get; }
		string Name { get; }
		IEnumerable<TreeNode> Children { get; }
	}
}

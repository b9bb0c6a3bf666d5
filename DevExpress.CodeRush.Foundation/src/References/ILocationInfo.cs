using DevExpress.CodeRush.Platform.Collections;

namespace DevExpress.CodeRush.Foundation.References {
	/// <summary>
	/// A place the references window lists: where it is (project, folder, file, namespace, type and member, for
	/// the window's scope groups), its line (1-based) and column, the text of its line, and what the search
	/// attached to it (such as its "UsageType").
	/// </summary>
	public interface ILocationInfo {
		string ProjectName { get; }
		string FolderPath { get; }
		string FilePath { get; }
		string NamespaceName { get; }
		string TypeName { get; }
		string MemberName { get; }
		int Line { get; }
		int Column { get; }
		string LineText { get; }
		IPropertyCollection Properties { get; }
	}
}

using System.Windows.Media;

namespace DevExpress.CodeRush.Foundation.CodeCompletion {
	/// <summary>One entry of a completion list, as the IDE's completion session offers it.</summary>
	public interface ICompletion {
		string DisplayText { get; }
		string Description { get; }
		CompletionType Type { get; }
		ImageSource IconSource { get; }
		object IconMoniker { get; }
	}
}

using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Wrappers {
	/// <summary>
	/// The IDE's inline rename, as the engine drives it (052's InlineRenameWrapper): a session started on a span of a
	/// document with its new name typed in, and the active session committed.
	/// </summary>
	public interface IInlineRenameWrapper {
		void StartRenameSession(Document document, TextSpan textSpan, string newName, CancellationToken cancellationToken);
		void CommitActiveSession(CancellationToken cancellationToken);
	}
}

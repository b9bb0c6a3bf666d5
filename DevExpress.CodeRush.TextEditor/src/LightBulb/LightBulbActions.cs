using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.LightBulb {
	/// <summary>One suggestion of the editor's light bulb: its menu text, and what it does to the document's span.</summary>
	public interface ILightBulbAction {
		string DisplayText { get; }
		/// <summary>True when the action starts a new group of the menu.</summary>
		bool BeginGroup { get; }
		Task<bool> IsAvailable(ITextDocument document, TextSpan span, CancellationToken cancellationToken);
		Task Apply(ITextDocument document, TextSpan span, CancellationToken cancellationToken);
	}

	/// <summary>Offers the light bulb's suggestions for a place of the editor.</summary>
	public interface ILightBulbActionProvider {
		Task<List<ILightBulbAction>> GetAvailableActions(LightBulbActionContext context, CancellationToken cancellationToken);
	}

	/// <summary>Where the light bulb asks for suggestions: the document, the span, and the kind of workspace the document is in.</summary>
	public class LightBulbActionContext {
		public LightBulbActionContext(ITextDocument document, TextSpan span, string workspaceKind) {
			Document = document;
			Span = span;
			WorkspaceKind = workspaceKind;
		}
		public ITextDocument Document { get; }
		public TextSpan Span { get; }
		/// <summary>The workspace's kind (Microsoft.CodeAnalysis.WorkspaceKind: "MetadataAsSource" for a view of metadata), or null.</summary>
		public string WorkspaceKind { get; }
	}
}

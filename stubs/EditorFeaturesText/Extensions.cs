// Stand-in for Roslyn's editor glue (Microsoft.CodeAnalysis.EditorFeatures.Text, not served): an editor buffer's text as
// a Roslyn SourceTextContainer (one per buffer, kept in its properties, raising TextChanged as the buffer changes), and
// the workspace and documents that a buffer's container is open in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Text;

namespace Microsoft.CodeAnalysis.Text {
	public static class Extensions {
		/// <summary>The text container of an editor buffer (made once per buffer).</summary>
		public static SourceTextContainer AsTextContainer(this ITextBuffer buffer) {
			return buffer.Properties.GetOrCreateSingletonProperty(typeof(TextBufferContainer), () => new TextBufferContainer(buffer));
		}

		/// <summary>The editor buffer of a container made over one; null for any other container.</summary>
		public static ITextBuffer TryGetTextBuffer(this SourceTextContainer container) {
			return (container as TextBufferContainer)?.Buffer;
		}

		/// <summary>The workspace a document of the buffer is open in; null when none is.</summary>
		public static Workspace GetWorkspace(this ITextBuffer buffer) {
			Workspace workspace;
			return Workspace.TryGetWorkspace(buffer.AsTextContainer(), out workspace) ? workspace : null;
		}

		/// <summary>The documents of the workspace's current solution that are open in the buffer (a linked file has several).</summary>
		public static IEnumerable<Document> GetRelatedDocuments(this ITextBuffer buffer) {
			SourceTextContainer container = buffer.AsTextContainer();
			Workspace workspace;
			if (!Workspace.TryGetWorkspace(container, out workspace))
				return Enumerable.Empty<Document>();
			Solution solution = workspace.CurrentSolution;
			return workspace.GetRelatedDocumentIds(container).Select(solution.GetDocument).Where(document => document != null).ToArray();
		}

		sealed class TextBufferContainer : SourceTextContainer {
			SnapshotSourceText currentText;

			public TextBufferContainer(ITextBuffer buffer) {
				Buffer = buffer;
				currentText = new SnapshotSourceText(buffer.CurrentSnapshot, this);
				buffer.Changed += OnBufferChanged;
			}

			public ITextBuffer Buffer { get; }
			public override SourceText CurrentText => currentText;
			public override event EventHandler<TextChangeEventArgs> TextChanged;

			void OnBufferChanged(object sender, TextContentChangedEventArgs e) {
				SnapshotSourceText oldText = currentText;
				currentText = new SnapshotSourceText(e.After, this);
				TextChangeRange[] changes = e.Changes.Select(change => new TextChangeRange(new TextSpan(change.OldPosition, change.OldLength), change.NewLength)).ToArray();
				TextChanged?.Invoke(this, new TextChangeEventArgs(oldText, currentText, changes));
			}
		}

		sealed class SnapshotSourceText : SourceText {
			readonly ITextSnapshot snapshot;
			readonly SourceTextContainer container;

			public SnapshotSourceText(ITextSnapshot snapshot, SourceTextContainer container) {
				this.snapshot = snapshot;
				this.container = container;
			}
			public override Encoding Encoding => null;
			public override int Length => snapshot.Length;
			public override char this[int position] => snapshot[position];
			public override SourceTextContainer Container => container;
			public override void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) {
				snapshot.CopyTo(sourceIndex, destination, destinationIndex, count);
			}
		}
	}
}

// Stand-in for the IDE editor's text model (not served): a text buffer over a string. An edit gathers replacements
// (positions of the snapshot it started from), raises Changing (a handler may cancel it), makes the next version and
// snapshot, and raises ChangedHighPriority, Changed, ChangedLowPriority and PostChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace EditorTextModel {
	public sealed class TextBuffer : ITextBuffer {
		public TextBuffer(string text, IContentType contentType = null) {
			ContentType = contentType ?? new ContentType("text");
			TextVersion version = new TextVersion(this, 0, text.Length);
			CurrentSnapshot = new TextSnapshot(this, version, text);
		}

		public PropertyCollection Properties { get; } = new PropertyCollection();
		public IContentType ContentType { get; private set; }
		public ITextSnapshot CurrentSnapshot { get; private set; }
		public bool EditInProgress { get; private set; }

		public event EventHandler<SnapshotSpanEventArgs> ReadOnlyRegionsChanged { add { } remove { } }
		public event EventHandler<TextContentChangedEventArgs> Changed;
		public event EventHandler<TextContentChangedEventArgs> ChangedLowPriority;
		public event EventHandler<TextContentChangedEventArgs> ChangedHighPriority;
		public event EventHandler<TextContentChangingEventArgs> Changing;
		public event EventHandler PostChanged;
		public event EventHandler<ContentTypeChangedEventArgs> ContentTypeChanged;

		public ITextEdit CreateEdit(EditOptions options, int? reiteratedVersionNumber, object editTag) => new TextEdit(this, options, editTag);
		public ITextEdit CreateEdit() => CreateEdit(EditOptions.None, null, null);
		public IReadOnlyRegionEdit CreateReadOnlyRegionEdit() => throw new NotSupportedException();
		public void TakeThreadOwnership() {
		}
		public bool CheckEditAccess() => true;
		public void ChangeContentType(IContentType newContentType, object editTag) {
			ITextSnapshot before = CurrentSnapshot;
			IContentType oldContentType = ContentType;
			ContentType = newContentType;
			ContentTypeChanged?.Invoke(this, new ContentTypeChangedEventArgs(before, before, oldContentType, newContentType, editTag));
		}

		public ITextSnapshot Insert(int position, string text) => Apply(position, 0, text);
		public ITextSnapshot Delete(Span deleteSpan) => Apply(deleteSpan.Start, deleteSpan.Length, string.Empty);
		public ITextSnapshot Replace(Span replaceSpan, string replaceWith) => Apply(replaceSpan.Start, replaceSpan.Length, replaceWith);
		ITextSnapshot Apply(int position, int length, string text) {
			using (ITextEdit edit = CreateEdit()) {
				edit.Replace(position, length, text);
				return edit.Apply();
			}
		}

		public bool IsReadOnly(int position) => false;
		public bool IsReadOnly(int position, bool isEdit) => false;
		public bool IsReadOnly(Span span) => false;
		public bool IsReadOnly(Span span, bool isEdit) => false;
		public NormalizedSpanCollection GetReadOnlyExtents(Span span) => new NormalizedSpanCollection();

		/// <summary>Applies replacements given in positions of the current snapshot, in order of position.</summary>
		internal ITextSnapshot ApplyEdit(List<KeyValuePair<Span, string>> replacements, EditOptions options, object editTag) {
			ITextSnapshot before = CurrentSnapshot;
			bool canceled = false;
			Changing?.Invoke(this, new TextContentChangingEventArgs(before, editTag, args => canceled = true));
			if (canceled)
				return before;
			string oldText = before.GetText();
			StringBuilder newText = new StringBuilder();
			List<ITextChange> changes = new List<ITextChange>();
			int copied = 0;
			foreach (KeyValuePair<Span, string> replacement in replacements.OrderBy(r => r.Key.Start)) {
				Span span = replacement.Key;
				if (span.Start < copied)
					throw new InvalidOperationException("The edit's replacements overlap.");
				newText.Append(oldText, copied, span.Start - copied);
				int newPosition = newText.Length;
				newText.Append(replacement.Value);
				copied = span.End;
				if (span.Length > 0 || replacement.Value.Length > 0)
					changes.Add(new TextChange(span.Start, oldText.Substring(span.Start, span.Length), newPosition, replacement.Value));
			}
			newText.Append(oldText, copied, oldText.Length - copied);
			if (changes.Count == 0)
				return before;
			TextVersion next = ((TextVersion)before.Version).CreateNext(new NormalizedTextChangeCollection(changes), newText.Length);
			TextSnapshot after = new TextSnapshot(this, next, newText.ToString());
			CurrentSnapshot = after;
			TextContentChangedEventArgs args2 = new TextContentChangedEventArgs(before, after, options, editTag);
			ChangedHighPriority?.Invoke(this, args2);
			Changed?.Invoke(this, args2);
			ChangedLowPriority?.Invoke(this, args2);
			PostChanged?.Invoke(this, EventArgs.Empty);
			return after;
		}

		internal void BeginEdit() {
			if (EditInProgress)
				throw new InvalidOperationException("An edit of the buffer is in progress.");
			EditInProgress = true;
		}
		internal void EndEdit() {
			EditInProgress = false;
		}
	}

	sealed class TextEdit : ITextEdit {
		readonly TextBuffer buffer;
		readonly EditOptions options;
		readonly object editTag;
		readonly List<KeyValuePair<Span, string>> replacements = new List<KeyValuePair<Span, string>>();
		bool closed;

		public TextEdit(TextBuffer buffer, EditOptions options, object editTag) {
			buffer.BeginEdit();
			this.buffer = buffer;
			this.options = options;
			this.editTag = editTag;
			Snapshot = buffer.CurrentSnapshot;
		}
		public ITextSnapshot Snapshot { get; }
		public bool Canceled { get; private set; }
		public bool HasEffectiveChanges => replacements.Any(r => r.Key.Length > 0 || r.Value.Length > 0);
		public bool HasFailedChanges { get; private set; }

		public bool Insert(int position, string text) => Replace(position, 0, text);
		public bool Insert(int position, char[] characterBuffer, int startIndex, int length) => Replace(position, 0, new string(characterBuffer, startIndex, length));
		public bool Delete(Span deleteSpan) => Replace(deleteSpan, string.Empty);
		public bool Delete(int startPosition, int charsToDelete) => Replace(startPosition, charsToDelete, string.Empty);
		public bool Replace(Span replaceSpan, string replaceWith) => Replace(replaceSpan.Start, replaceSpan.Length, replaceWith);
		public bool Replace(int startPosition, int charsToReplace, string replaceWith) {
			if (closed)
				throw new InvalidOperationException("The edit is applied or canceled.");
			if (startPosition < 0 || charsToReplace < 0 || startPosition + charsToReplace > Snapshot.Length) {
				HasFailedChanges = true;
				return false;
			}
			replacements.Add(new KeyValuePair<Span, string>(new Span(startPosition, charsToReplace), replaceWith ?? string.Empty));
			return true;
		}
		public ITextSnapshot Apply() {
			if (closed)
				throw new InvalidOperationException("The edit is applied or canceled.");
			closed = true;
			buffer.EndEdit();
			return buffer.ApplyEdit(replacements, options, editTag);
		}
		public void Cancel() {
			if (closed)
				return;
			closed = true;
			Canceled = true;
			buffer.EndEdit();
		}
		public void Dispose() {
			Cancel();
		}
	}

	/// <summary>A content type of the given name, of no base types.</summary>
	public sealed class ContentType : IContentType {
		public ContentType(string typeName) {
			TypeName = typeName;
		}
		public string TypeName { get; }
		public string DisplayName => TypeName;
		public IEnumerable<IContentType> BaseTypes => Enumerable.Empty<IContentType>();
		public bool IsOfType(string type) => string.Equals(type, TypeName, StringComparison.OrdinalIgnoreCase);
	}
}

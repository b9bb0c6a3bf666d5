// Stand-in for the IDE editor's text model (not served): the versions of a buffer, each with the normalized changes
// that lead to the next, and the tracking of points and spans through them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Text;

namespace EditorTextModel {
	sealed class TextVersion : ITextVersion {
		public TextVersion(ITextBuffer buffer, int versionNumber, int length) {
			TextBuffer = buffer;
			VersionNumber = versionNumber;
			Length = length;
		}
		public ITextBuffer TextBuffer { get; }
		public int VersionNumber { get; }
		public int ReiteratedVersionNumber => VersionNumber;
		public int Length { get; }
		public ITextVersion Next { get; private set; }
		public INormalizedTextChangeCollection Changes { get; private set; }

		internal TextVersion CreateNext(NormalizedTextChangeCollection changes, int length) {
			TextVersion next = new TextVersion(TextBuffer, VersionNumber + 1, length);
			Changes = changes;
			Next = next;
			return next;
		}

		public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode) => new TrackingPoint(this, position, trackingMode);
		public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => new TrackingPoint(this, position, trackingMode, trackingFidelity);
		public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode) => new TrackingSpan(this, span, trackingMode, TrackingFidelityMode.Forward);
		public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => new TrackingSpan(this, span, trackingMode, trackingFidelity);
		public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode) => new TrackingSpan(this, new Span(start, length), trackingMode, TrackingFidelityMode.Forward);
		public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => new TrackingSpan(this, new Span(start, length), trackingMode, trackingFidelity);
		public ITrackingSpan CreateCustomTrackingSpan(Span span, TrackingFidelityMode trackingFidelity, object customState, CustomTrackToVersion behavior) => throw new NotSupportedException();

		/// <summary>
		/// A position of this version in the target version: a change before it shifts it, a change around it puts it
		/// at the change's end (positive tracking) or start (negative); an insertion at it moves a positive point past
		/// the inserted text. Older targets undo the changes in reverse.
		/// </summary>
		internal static int Track(TextVersion from, int position, PointTrackingMode mode, ITextVersion target) {
			if (target.VersionNumber >= from.VersionNumber) {
				for (ITextVersion version = from; version.VersionNumber < target.VersionNumber; version = version.Next)
					position = TrackThrough(version.Changes, position, mode, false);
				return position;
			}
			List<ITextVersion> versions = new List<ITextVersion>();
			for (ITextVersion version = target; version.VersionNumber < from.VersionNumber; version = version.Next)
				versions.Add(version);
			for (int i = versions.Count - 1; i >= 0; i--)
				position = TrackThrough(versions[i].Changes, position, mode, true);
			return position;
		}

		static int TrackThrough(IEnumerable<ITextChange> changes, int position, PointTrackingMode mode, bool backward) {
			int delta = 0;
			foreach (ITextChange change in changes) {
				int oldStart = backward ? change.NewPosition : change.OldPosition;
				int oldEnd = backward ? change.NewEnd : change.OldEnd;
				int newStart = backward ? change.OldPosition : change.NewPosition;
				int newEnd = backward ? change.OldEnd : change.NewEnd;
				if (position < oldStart)
					break;
				if (position > oldEnd || (position == oldEnd && oldStart != oldEnd)) {
					delta = newEnd - oldEnd;
					continue;
				}
				return mode == PointTrackingMode.Positive ? newEnd : newStart;
			}
			return position + delta;
		}
	}

	sealed class TextChange : ITextChange {
		public TextChange(int oldPosition, string oldText, int newPosition, string newText) {
			OldPosition = oldPosition;
			OldText = oldText;
			NewPosition = newPosition;
			NewText = newText;
		}
		public int OldPosition { get; }
		public int NewPosition { get; }
		public string OldText { get; }
		public string NewText { get; }
		public int OldLength => OldText.Length;
		public int NewLength => NewText.Length;
		public int OldEnd => OldPosition + OldLength;
		public int NewEnd => NewPosition + NewLength;
		public Span OldSpan => new Span(OldPosition, OldLength);
		public Span NewSpan => new Span(NewPosition, NewLength);
		public int Delta => NewLength - OldLength;
		public int LineCountDelta => CountBreaks(NewText) - CountBreaks(OldText);
		static int CountBreaks(string text) => text.Count(c => c == '\n') + text.Replace("\r\n", "\n").Count(c => c == '\r');
	}

	sealed class NormalizedTextChangeCollection : INormalizedTextChangeCollection {
		readonly List<ITextChange> changes;
		public NormalizedTextChangeCollection(IEnumerable<ITextChange> changes) {
			this.changes = changes.ToList();
		}
		public bool IncludesLineChanges => changes.Any(c => c.LineCountDelta != 0 || c.OldText.Contains('\n') || c.NewText.Contains('\n'));
		public ITextChange this[int index] { get => changes[index]; set => throw new NotSupportedException(); }
		public int Count => changes.Count;
		public bool IsReadOnly => true;
		public void Add(ITextChange item) => throw new NotSupportedException();
		public void Clear() => throw new NotSupportedException();
		public bool Contains(ITextChange item) => changes.Contains(item);
		public void CopyTo(ITextChange[] array, int arrayIndex) => changes.CopyTo(array, arrayIndex);
		public IEnumerator<ITextChange> GetEnumerator() => changes.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => changes.GetEnumerator();
		public int IndexOf(ITextChange item) => changes.IndexOf(item);
		public void Insert(int index, ITextChange item) => throw new NotSupportedException();
		public bool Remove(ITextChange item) => throw new NotSupportedException();
		public void RemoveAt(int index) => throw new NotSupportedException();
	}

	sealed class TrackingPoint : ITrackingPoint {
		readonly TextVersion version;
		readonly int position;
		public TrackingPoint(TextVersion version, int position, PointTrackingMode mode, TrackingFidelityMode fidelity = TrackingFidelityMode.Forward) {
			if (position < 0 || position > version.Length)
				throw new ArgumentOutOfRangeException(nameof(position));
			this.version = version;
			this.position = position;
			TrackingMode = mode;
			TrackingFidelity = fidelity;
		}
		public ITextBuffer TextBuffer => version.TextBuffer;
		public PointTrackingMode TrackingMode { get; }
		public TrackingFidelityMode TrackingFidelity { get; }
		public int GetPosition(ITextVersion target) => TextVersion.Track(version, position, TrackingMode, target);
		public int GetPosition(ITextSnapshot snapshot) => GetPosition(snapshot.Version);
		public SnapshotPoint GetPoint(ITextSnapshot snapshot) => new SnapshotPoint(snapshot, GetPosition(snapshot));
		public char GetCharacter(ITextSnapshot snapshot) => snapshot[GetPosition(snapshot)];
	}

	sealed class TrackingSpan : ITrackingSpan {
		readonly TextVersion version;
		readonly Span span;
		public TrackingSpan(TextVersion version, Span span, SpanTrackingMode mode, TrackingFidelityMode fidelity) {
			if (span.End > version.Length)
				throw new ArgumentOutOfRangeException(nameof(span));
			this.version = version;
			this.span = span;
			TrackingMode = mode;
			TrackingFidelity = fidelity;
		}
		public ITextBuffer TextBuffer => version.TextBuffer;
		public SpanTrackingMode TrackingMode { get; }
		public TrackingFidelityMode TrackingFidelity { get; }
		/// <summary>The span's edges track as its mode says: inclusive edges grow with insertions at them, exclusive ones don't.</summary>
		public Span GetSpan(ITextVersion target) {
			PointTrackingMode startMode = TrackingMode == SpanTrackingMode.EdgeInclusive || TrackingMode == SpanTrackingMode.EdgeNegative ? PointTrackingMode.Negative : PointTrackingMode.Positive;
			PointTrackingMode endMode = TrackingMode == SpanTrackingMode.EdgeInclusive || TrackingMode == SpanTrackingMode.EdgePositive ? PointTrackingMode.Positive : PointTrackingMode.Negative;
			int start = TextVersion.Track(version, span.Start, startMode, target);
			int end = TextVersion.Track(version, span.End, endMode, target);
			return Span.FromBounds(start, Math.Max(start, end));
		}
		public SnapshotSpan GetSpan(ITextSnapshot snapshot) => new SnapshotSpan(snapshot, GetSpan(snapshot.Version));
		public string GetText(ITextSnapshot snapshot) => GetSpan(snapshot).GetText();
		public SnapshotPoint GetStartPoint(ITextSnapshot snapshot) => GetSpan(snapshot).Start;
		public SnapshotPoint GetEndPoint(ITextSnapshot snapshot) => GetSpan(snapshot).End;
	}
}

/*
 * Base for a named classification that keeps a list of tracking spans and turns them into
 * classification spans or tags for a queried snapshot span. The constructor resolves the
 * classification type by the subclass's Name. Because Name is virtual and called during base
 * construction, it must not depend on subclass fields; the shown subclasses return string
 * constants. Add, Remove and Clear only edit the list. Raising change events is left to
 * TextClassificationEngine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Tagging;
using ITrackingSpan = DevExpress.CodeRush.TextEditor.ITrackingSpan;

namespace DevExpress.CodeRush.VSDebugVisualizer {
    abstract class TextClassificationType {
        List<ITrackingSpan> Spans { get; } = new List<ITrackingSpan>();
        public TextClassificationType(IClassificationTypeRegistryService classificationRegistry) {
            IClassificationType type = classificationRegistry.GetClassificationType(Name);
            Tag = new TextClassificationEngine.DebugVisualizerTag(type);
        }
        public abstract string Name { get; }
        public IClassificationTag Tag { get; }
        public IEnumerable<ClassificationSpan> GetClassifications(
            SnapshotSpan snapshotSpan,
            IClassificationTypeRegistryService classificationRegistry) {
            snapshotSpan.Snapshot.TextBuffer.ToCRTextBuffer();

            IClassificationType type = classificationRegistry.GetClassificationType(Name);
            // Spans belonging to other buffers are skipped, since one list serves every buffer.
            foreach(ITrackingSpan bindingSpan in Spans) {
                if(bindingSpan.TextBuffer.ToVisualStudioTextBuffer() != snapshotSpan.Snapshot.TextBuffer)
                    continue;

                // Spans overlap when either one contains an endpoint of the other. For example,
                // tracked 10..20 and queried 15..30 pass because the tracked span contains 15.
                if(!bindingSpan.Span.Contains(snapshotSpan.Start)
                    && !bindingSpan.Span.Contains(snapshotSpan.End)
                    && !snapshotSpan.Contains(bindingSpan.Span.Start)
                    && !snapshotSpan.Contains(bindingSpan.Span.End))
                        continue;

                // Clips to the intersection; for the example above the result is 15..20, length 5.
                int start = Math.Max(bindingSpan.Span.Start, snapshotSpan.Start);
                int end = Math.Min(bindingSpan.Span.End, snapshotSpan.End);

                yield return new ClassificationSpan(new SnapshotSpan(snapshotSpan.Snapshot, start, end - start), type);
            }
        }

        /// <summary>
        /// Duplicates are allowed, and Remove takes out only the first equal entry.
        /// </summary>
        public void Add(ITrackingSpan binding) {
            Spans.Add(binding);
        }

        public void Remove(ITrackingSpan binding) {
            Spans.Remove(binding);
        }

        /// <summary>
        /// Returns a copy taken before clearing, so the caller can raise a change event for each
        /// removed span.
        /// </summary>
        public IEnumerable<ITrackingSpan> Clear() {
            ITrackingSpan[] trackingSpans = Spans.ToArray();
            Spans.Clear();
            return trackingSpans;
        }

        /// <summary>
        /// Unlike GetClassifications, this does not filter by buffer or clip. A tracked span is
        /// tagged whole when the query contains its start or end position.
        /// </summary>
        public IEnumerable<ITagSpan<IClassificationTag>> GetTags(SnapshotSpan span) {
            foreach(ITrackingSpan bindingSpan in Spans) {
                if (!span.Contains(bindingSpan.Span.Start) && !span.Contains(bindingSpan.Span.End))
                    continue;
                yield return new TagSpan<IClassificationTag>(new SnapshotSpan(span.Snapshot, bindingSpan.Span.Start, bindingSpan.Span.Length), Tag);
            }
        }
    }
}

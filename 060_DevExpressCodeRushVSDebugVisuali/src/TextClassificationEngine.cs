/*
 * Supplies one classifier to "text" buffers in document views and lets callers mark tracked spans
 * with named classifications. Add, Remove and Clear find the imported TextClassificationType whose
 * Name matches and update its span list. They then raise ClassificationChanged so the editor
 * queries GetClassificationSpans again. That method concatenates the clipped spans of every
 * imported type. The nested static properties register the two classification names, and the
 * nested subclasses bind those names to span lists. The format definitions give dead code a dimmed
 * foreground and expressions option-driven colors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using ITrackingSpan = DevExpress.CodeRush.TextEditor.ITrackingSpan;

namespace DevExpress.CodeRush.VSDebugVisualizer {
    // One class serves both the engine contract used by callers and the editor's
    // classifier-provider contract.
    [Export(typeof(ITextClassificationEngine))]
    [Export(typeof(IClassifierProvider))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
#pragma warning disable 0649
    public class TextClassificationEngine : ITextClassificationEngine, IClassifierProvider, IClassifier {
        [Import]
        IClassificationTypeRegistryService classificationRegistry;

        /// <summary>
        /// Holds each exported TextClassificationType subclass. Lookups take the first entry with a
        /// matching Name.
        /// </summary>
        [ImportMany]
        TextClassificationType[] classificationTypes;

        public event EventHandler<ClassificationChangedEventArgs> ClassificationChanged;

        /// <summary>
        /// Returns this same object for every buffer, so all buffers share one set of span lists.
        /// Filtering by buffer happens in TextClassificationType.GetClassifications.
        /// </summary>
        public IClassifier GetClassifier(ITextBuffer textBuffer) {
            return this;
        }

        public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span) {
            try {
                List<ClassificationSpan> classificationSpans = new List<ClassificationSpan>();
                ITextSnapshot snapshot = span.Snapshot;

                // With a null or empty snapshot there is nothing to classify, so the empty list is
                // returned without asking any type.
                if(snapshot == null || snapshot.Length == 0) {
                    return classificationSpans;
                }

                foreach(TextClassificationType classificationType in classificationTypes) {
                    classificationSpans.AddRange(classificationType.GetClassifications(span, classificationRegistry));
                }

                return classificationSpans;
            } catch(Exception ex) {
                Log.SendException(ex);
            }
            return new List<ClassificationSpan>();
        }

        /// <summary>
        /// An unknown name is ignored and no change event is raised.
        /// </summary>
        public void Add(string classificationName, ITrackingSpan span) {
            TextClassificationType classificationType = classificationTypes.FirstOrDefault(ct => ct.Name == classificationName);
            if (classificationType != null) {
                classificationType.Add(span);
                OnClassificationChanged(span);
            }
        }

        public void Remove(string classificationName, ITrackingSpan span) {
            TextClassificationType classificationType = classificationTypes.FirstOrDefault(ct => ct.Name == classificationName);
            if (classificationType != null) {
                classificationType.Remove(span);
                OnClassificationChanged(span);
            }
        }

        /// <summary>
        /// The type's Clear returns the removed spans, and one change event is raised per removed
        /// span.
        /// </summary>
        public void Clear(string classificationName) {
            TextClassificationType classificationType = classificationTypes.FirstOrDefault(ct => ct.Name == classificationName);
            if (classificationType != null) {
                foreach(ITrackingSpan span in classificationType.Clear()) {
                    OnClassificationChanged(span);
                }
            }
        }

        /// <summary>
        /// Copies the handler to a local before the null check so the check and the call use the
        /// same delegate. A default SnapshotSpan, which has no snapshot, is not reported.
        /// </summary>
        void OnClassificationChanged(ITrackingSpan span) {
            EventHandler<ClassificationChangedEventArgs> evt = ClassificationChanged;
            if(evt != null) {
                Microsoft.VisualStudio.Text.SnapshotSpan snapshotSpan = span.GetSnapshotSpan();
                if(snapshotSpan != default(Microsoft.VisualStudio.Text.SnapshotSpan)) {
                    evt(this, new ClassificationChangedEventArgs(snapshotSpan));
                }
            }
        }

        /// <summary>
        /// Carries the classification type looked up by name; each TextClassificationType creates
        /// one as its Tag.
        /// </summary>
        public sealed class DebugVisualizerTag : IClassificationTag {
            public DebugVisualizerTag(IClassificationType classificationType) {
                this.ClassificationType = classificationType;
            }

            public IClassificationType ClassificationType { get; }
        }

        /// <summary>
        /// This name must equal DeadCodeClassification.Name and DeadCodeFormat's
        /// ClassificationTypeNames, because the registry resolves the type by that string.
        /// </summary>
        [Export]
        [Name("CR Debug Visualizer - Dead Code")]
        public static ClassificationTypeDefinition DeadCodeDefinition { get; set; }

        /// <summary>
        /// Picked up by the ImportMany above; its only role is to supply the name for its span
        /// list.
        /// </summary>
        [Export(typeof(TextClassificationType))]
        class DeadCodeClassification : TextClassificationType {
            [ImportingConstructor]
            public DeadCodeClassification(IClassificationTypeRegistryService classificationRegistry)
                : base(classificationRegistry) {
            }
            public override string Name => "CR Debug Visualizer - Dead Code";
        }

        /// <summary>
        /// Must match ExpressionVisualizerCodeClassification.Name and the expression format's
        /// ClassificationTypeNames.
        /// </summary>
        [Export]
        [Name("CR Debug Visualizer - Expression")]
        public static ClassificationTypeDefinition ExpressionVisualizerCodeDefinition { get; set; }

        [Export(typeof(TextClassificationType))]
        class ExpressionVisualizerCodeClassification : TextClassificationType {
            [ImportingConstructor]
            public ExpressionVisualizerCodeClassification(IClassificationTypeRegistryService classificationRegistry)
                : base(classificationRegistry) {
            }
            public override string Name => "CR Debug Visualizer - Expression";
        }

        /// <summary>
        /// Hidden from the Fonts and Colors settings and ordered after high priority, so it applies
        /// over other formats. Opacity 0.6 dims dead code without changing its color.
        /// </summary>
        [Export(typeof(EditorFormatDefinition))]
        [ClassificationType(ClassificationTypeNames = "CR Debug Visualizer - Dead Code")]
        [Name("CR Debug Visualizer - Dead Code")]
        [UserVisible(false)]
        [Order(After = Priority.High)]
        public sealed class DeadCodeFormat : ClassificationFormatDefinition {
            public DeadCodeFormat() {
                this.DisplayName = "CR Debug Visualizer - Dead Code";
                this.ForegroundOpacity = 0.6;
            }
        }

        [Export(typeof(EditorFormatDefinition))]
        [ClassificationType(ClassificationTypeNames = "CR Debug Visualizer - Expression")]
        [Name("CR Debug Visualizer - Expression")]
        [UserVisible(false)]
        [Order(After = Priority.High)]
        public sealed class ExpressionVisualizerCodeFormat : ClassificationFormatDefinition {
            /// <summary>
            /// The colors are read once, from the options provider, when the format is constructed.
            /// </summary>
            [ImportingConstructor]
            public ExpressionVisualizerCodeFormat(IOptionsProvider optionsProvider) {
                IColorOptions colorOptions = optionsProvider.ColorOptions;
                this.DisplayName = "CR Debug Visualizer - Expression";
                this.ForegroundColor = colorOptions.ExpressionVisualizerCodeColor;
                this.BackgroundColor = colorOptions.ExpressionVisualizerCodeBackgroundColor;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeRush.VSDebugVisualizer;
using EditorTextModel;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Xunit;

namespace VSDebugVisualizer.Tests {
	/// <summary>
	/// The debug visualizer's classifications in the editor: the engine and its classification types as the IDE's
	/// composition joins them, over an editor buffer.
	/// </summary>
	public class TextClassificationTests {
		[Fact]
		public void DeadCodeIsClassifiedWhereItIsAdded_FollowsTheEdits_AndGoesWhenRemoved() {
			Type engineType = typeof(TextClassificationEngine);
			var catalog = new TypeCatalog(engineType, typeof(ClassificationTypes),
				engineType.Assembly.GetType("DevExpress.CodeRush.VSDebugVisualizer.TextClassificationEngine+DeadCodeClassification"),
				engineType.Assembly.GetType("DevExpress.CodeRush.VSDebugVisualizer.TextClassificationEngine+ExpressionVisualizerCodeClassification"));
			var container = new CompositionContainer(catalog);
			var engine = (TextClassificationEngine)container.GetExportedValue<ITextClassificationEngine>();

			var buffer = new TextBuffer("if (false) {\n  Save();\n}\nDone();");
			var changed = new List<Span>();
			engine.ClassificationChanged += (sender, e) => changed.Add(e.ChangeSpan.Span);
			var deadCode = buffer.ToCRTextBuffer().CreateTrackingSpan(new Microsoft.CodeAnalysis.Text.TextSpan(15, 7));
			engine.Add(TextClassifications.DeadCode, deadCode);
			Assert.Equal(new[] { new Span(15, 7) }, changed);

			ClassificationSpan span = Assert.Single(engine.GetClassificationSpans(new SnapshotSpan(buffer.CurrentSnapshot, 0, buffer.CurrentSnapshot.Length)));
			Assert.Equal("Save();", span.Span.GetText());
			Assert.Equal(TextClassifications.DeadCode, span.ClassificationType.Classification);
			// A request over part of the dead code gets that part.
			Assert.Equal("Save", Assert.Single(engine.GetClassificationSpans(new SnapshotSpan(buffer.CurrentSnapshot, 10, 9))).Span.GetText());
			Assert.Empty(engine.GetClassificationSpans(new SnapshotSpan(buffer.CurrentSnapshot, 25, 7)));

			using (ITextEdit edit = buffer.CreateEdit()) {
				edit.Insert(0, "// check\n");
				edit.Apply();
			}
			Assert.Equal("Save();", Assert.Single(engine.GetClassificationSpans(new SnapshotSpan(buffer.CurrentSnapshot, 0, buffer.CurrentSnapshot.Length))).Span.GetText());

			engine.Remove(TextClassifications.DeadCode, deadCode);
			Assert.Empty(engine.GetClassificationSpans(new SnapshotSpan(buffer.CurrentSnapshot, 0, buffer.CurrentSnapshot.Length)));
		}

		/// <summary>The editor's classification types by name, as its registry gives them.</summary>
		[Export(typeof(IClassificationTypeRegistryService))]
		public class ClassificationTypes : IClassificationTypeRegistryService {
			readonly Dictionary<string, IClassificationType> types = new Dictionary<string, IClassificationType>();
			public IClassificationType GetClassificationType(string type) {
				if (!types.TryGetValue(type, out IClassificationType classificationType))
					types[type] = classificationType = new ClassificationType(type);
				return classificationType;
			}
			public ILayeredClassificationType GetClassificationType(ClassificationLayer layer, string type) => throw new NotSupportedException();
			public IClassificationType CreateClassificationType(string type, IEnumerable<IClassificationType> baseTypes) => throw new NotSupportedException();
			public ILayeredClassificationType CreateClassificationType(ClassificationLayer layer, string type, IEnumerable<IClassificationType> baseTypes) => throw new NotSupportedException();
			public IClassificationType CreateTransientClassificationType(IEnumerable<IClassificationType> baseTypes) => throw new NotSupportedException();
			public IClassificationType CreateTransientClassificationType(params IClassificationType[] baseTypes) => throw new NotSupportedException();

			class ClassificationType : IClassificationType {
				public ClassificationType(string classification) { Classification = classification; }
				public string Classification { get; }
				public IEnumerable<IClassificationType> BaseTypes => Enumerable.Empty<IClassificationType>();
				public bool IsOfType(string type) => type == Classification;
			}
		}
	}
}

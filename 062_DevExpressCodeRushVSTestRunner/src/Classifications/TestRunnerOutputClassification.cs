/*
 * Colors lines in the "output" content type: each line in a requested span is tested against a
 * fixed, ordered list of line matchers, and the first match supplies that line's classification
 * spans. One instance acts as both provider and classifier. When the theme changes, it recolors
 * every registered classification type that the color manager names, inside one batch update of
 * the output format map. It also exports five classification type definitions, which the registry
 * resolves by name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Formatting;
using DevExpress.CodeRush.Wpf;
using System;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TestRunner.Options;
using System.Windows.Media;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	[Export(typeof(IClassifierProvider))]
	[ContentType("output")]
	public class TestRunnerOutputClassification : IClassifierProvider, IClassifier
	{
		/// <summary>
		/// Order matters because GetClassificationSpans takes the first entry whose Match accepts a
		/// line, so an earlier type wins when several would match.
		/// </summary>
		readonly List<OutputClassificationType> classifications = new List<OutputClassificationType>() { new FailedClassificationType(), new IgnoredClassificationType(), new SummaryClassificationType(), new ProjectSeparatorClassificationType(), new WarningClassificationType() };
		public TestRunnerOutputClassification()
		{
			// Colors are reapplied only when this event fires; the constructor does not apply
			// them.
			UIThemeHolder.Instance.ThemeChanged += ehThemeChanged;
		}
		public event EventHandler<ClassificationChangedEventArgs> ClassificationChanged;
		void ehThemeChanged(object sender, EventArgs e)
		{
			UpdateColors();
		}
		void UpdateColors()
		{
			// This local hides the matcher-list field and holds the format map for the output
			// content type.
			var classifications = ClassificationFormatMapService.GetClassificationFormatMap("output");
			try
			{
				// Batching lets the editor apply all color changes at once, and the finally block
				// closes the batch even if a lookup throws.
				classifications.BeginBatchUpdate();
				foreach (var pair in ColorManager.CurrentColors)
				{
					var className = pair.Key;
					var color = pair.Value;
					IClassificationType classificationType = ClassificationRegistry.GetClassificationType(className);
					// Color entries whose name has no registered classification type are skipped.
					if (classificationType == null)
						continue;
					TextFormattingRunProperties oldProperties = classifications.GetTextProperties(classificationType);
					if (oldProperties == null)
						continue;
					// Typeface and size are kept, and only the foreground color is replaced.
					TextFormattingRunProperties newProperties = TextFormattingRunProperties.CreateTextFormattingRunProperties(oldProperties.Typeface, oldProperties.FontRenderingEmSize, color);
					classifications.SetTextProperties(classificationType, newProperties);
				}
			}
			finally
			{
				classifications.EndBatchUpdate();
			}
		}
		protected virtual void OnClassificationChanged(ClassificationChangedEventArgs args)
		{
			ClassificationChanged?.Invoke(this, args);
		}
		public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span)
		{
			// When use of the output window is turned off, no line is colored.
			if (!Enabled)
				return new List<ClassificationSpan>();
			try
			{
				List<ClassificationSpan> classificationSpans = new List<ClassificationSpan>();
				ITextSnapshot snapshot = span.Snapshot;
				if (snapshot == null || snapshot.Length == 0)
					return classificationSpans;
				var start = span.Start.GetContainingLine().LineNumber;
				var end = (span.End - 1).GetContainingLine().LineNumber;
				for (var i = start; i <= end; i++)
				{
					var line = snapshot.GetLineFromLineNumber(i);
					// The line span excludes the line break, so matchers see only the visible
					// text.
					var lineSpan = new SnapshotSpan(line.Start, line.Length);
					string text = line.Snapshot.GetText(lineSpan);
					var classification = classifications.Find(candidate => candidate.Match(text));
					if (classification != null)
						classificationSpans.AddRange(classification.GetClassifications(line, ClassificationRegistry));
				}
				return classificationSpans;
			}
			catch (Exception ex)
			{
				// Failures are logged and an empty list is returned rather than passed on to the
				// editor.
				Log.SendException(ex);
			}
			return new List<ClassificationSpan>();
		}
		public IClassifier GetClassifier(ITextBuffer textBuffer)
		{
			// The same instance serves every buffer.
			return this;
		}
		[Import]
		public IClassificationFormatMapService ClassificationFormatMapService { get; set; }
		[Import]
		public IClassificationTypeRegistryService ClassificationRegistry { get; set; }
		[Import]
		public ClassificationColorManager ColorManager { get; set; }

		public bool Enabled
		{
			get
			{
				// Classification defaults to enabled when no options provider was imported.
				if (OptionsProvider == null)
					return true;
				return OptionsProvider.Options.UseOutputWindow;
			}
		}
		[Import]
		public ITestRunnerOptionsProvider OptionsProvider { get; set; }

		/// <summary>
		/// MEF registers a classification type under each of these names, and
		/// ClassificationRegistry lookups in this class rely on those registrations.
		/// </summary>
		[Export(typeof(ClassificationTypeDefinition))]
		[Name("Test Failed")]
		static public ClassificationTypeDefinition TestFailedDefinition { get; set; }

		[Export(typeof(ClassificationTypeDefinition))]
		[Name("Test Ignored")]
		static public ClassificationTypeDefinition TestIgnoredDefinition { get; set; }

		[Export(typeof(ClassificationTypeDefinition))]
		[Name("Test Passed")]
		static public ClassificationTypeDefinition TestPassedDefinition { get; set; }

		[Export(typeof(ClassificationTypeDefinition))]
		[Name("Project separator")]
		static public ClassificationTypeDefinition ProjectSeparatorDefinition { get; set; }

		[Export(typeof(ClassificationTypeDefinition))]
		[Name("Warning")]
		static public ClassificationTypeDefinition WarningDefinition { get; set; }
	}
}

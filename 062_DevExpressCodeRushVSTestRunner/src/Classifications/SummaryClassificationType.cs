/*
 * Detects the run summary line by its leading " Summary: " prefix, including the leading space.
 * Instead of coloring the whole line, it colors only the passed, failed and ignored counts, each
 * with its own classification. Each count is located by the label in front of it.
 */
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	public class SummaryClassificationType : OutputClassificationType
	{
		public const string SummaryName = "Summary";
		public const string SummaryText = " Summary: ";
		public const string PassedName = "Test Passed";
		public const string PassedText = "Passed: ";
		public override string Name
		{
			get
			{
				return SummaryName;
			}
		}

		public override bool Match(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			return text.StartsWith(SummaryText);
		}

		/// <summary>
		/// For a line such as " Summary: Passed: 5, Failed: 1, Ignored: 2", the first span covers
		/// the "5" between "Passed: " and the next ", ". The failed span likewise covers "1". The
		/// ignored span runs from after "Ignored: " to the end of the line, covering "2".
		/// </summary>
		public override IEnumerable<ClassificationSpan> GetClassifications(ITextSnapshotLine line, IClassificationTypeRegistryService classificationRegistry)
		{
			List<ClassificationSpan> result = new List<ClassificationSpan>();
			if (line == null || classificationRegistry == null)
				return result;
			string text = line.GetText();
			if (string.IsNullOrEmpty(text))
				return result;
			int passedStart = text.IndexOf(PassedText) + PassedText.Length;
			int passedEnd = text.IndexOf(", ", passedStart);
			var passedClassification = classificationRegistry.GetClassificationType(PassedName);
			// IndexOf gives offsets within the line text, so line.Start.Position is added to turn
			// them into snapshot positions.
			var passedSpan = new Span(line.Start.Position + passedStart, passedEnd - passedStart);
			result.Add(new ClassificationSpan(new SnapshotSpan(line.Snapshot, passedSpan), passedClassification));
			int failedStart = text.IndexOf(FailedClassificationType.FailedText) + FailedClassificationType.FailedText.Length;
			int failedEnd = text.IndexOf(", ", failedStart);
			result.Add(new ClassificationSpan(new SnapshotSpan(line.Snapshot, new Span(line.Start.Position + failedStart, failedEnd - failedStart)), classificationRegistry.GetClassificationType(FailedClassificationType.FailedName)));
			int ignoredStart = text.IndexOf(IgnoredClassificationType.IgnoredText) + IgnoredClassificationType.IgnoredText.Length;
			var ignoredClassification = classificationRegistry.GetClassificationType(IgnoredClassificationType.IgnoredName);
			// Line End excludes the line break, so the ignored span stops at the last visible
			// character.
			int lineLength = line.End.Position - line.Start.Position;
			result.Add(new ClassificationSpan(new SnapshotSpan(line.Snapshot, new Span(line.Start.Position + ignoredStart, lineLength - ignoredStart)), ignoredClassification));
			return result;
		}
	}
}

/*
 * Base class for the output line classifiers. A subclass supplies a classification name and a text
 * test, and the default GetClassifications colors the whole line with the type registered under
 * that name.
 */
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner.Classifications
{
	public abstract class OutputClassificationType
	{
		public abstract string Name { get; }
		public abstract bool Match(string text);
		/// <summary>
		/// Returns an empty list rather than null when an argument is null or no type is registered
		/// under Name. Otherwise it returns one span covering the line's extent.
		/// </summary>
		public virtual IEnumerable<ClassificationSpan> GetClassifications(ITextSnapshotLine line, IClassificationTypeRegistryService classificationRegistry)
		{
			List<ClassificationSpan> result = new List<ClassificationSpan>();
			if (line == null || classificationRegistry == null)
				return result;
			var classificationType = classificationRegistry.GetClassificationType(Name);
			if (classificationType == null)
				return result;
			result.Add(new ClassificationSpan(line.Extent, classificationType));
			return result;
		}
	}
}

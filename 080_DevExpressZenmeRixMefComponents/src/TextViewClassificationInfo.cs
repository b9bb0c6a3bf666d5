/*
 * Defines the nested collections that WpfTextClassificationEngine keeps for each text view: a map
 * from source range to an ordered list of classification types, and a plain list of ranges. A
 * cache of classification types keyed by id string is also defined here.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Text.Classification;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.MefComponents {
    // Type aliases
    internal class Classifications : List<IClassificationType> { }
    internal class ClassificationRanges : List<SourceRange> { }
    internal class ClassificationInfo : Dictionary<SourceRange, Classifications> { }
    internal class TextViewClassificationInfo : Dictionary<TextView, ClassificationInfo> { }
    internal class TextViewClassificationRanges : Dictionary<TextView, ClassificationRanges> { }
    internal class ClassificationTypeRegistry : Dictionary<string, IClassificationType> { }
}

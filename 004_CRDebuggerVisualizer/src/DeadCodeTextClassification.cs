/*
 * Holds a classification as an id string, a source range and display properties, all set once in
 * the constructor and only read afterwards. The dead-code subclass fixes the id to
 * "DebugVisualizer.DeadCode" and builds a fresh properties object with foreground opacity 0.6 for
 * every instance, so only the range varies between instances.
 */
using System;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextClassification;

namespace CR_DebuggerVisualizer
{
    class TextClassification
    {
        private readonly ClassificationProperties _Properties;
        private readonly SourceRange _Range;
        private readonly string _Id;

        public TextClassification(string id, SourceRange range, ClassificationProperties properties)
        {
            _Properties = properties;
            _Range = range;
            _Id    = id;
        }

        public string Id
        {
            get { return _Id; }
        }

        public SourceRange Range
        {
            get { return _Range; }
        }

        public ClassificationProperties Properties
        {
            get { return _Properties; }
        }
    }

    class DeadCodeTextClassification : TextClassification
    {
        public DeadCodeTextClassification(SourceRange range)
            : base ("DebugVisualizer.DeadCode", range, new ClassificationProperties() {ForegroundOpacity = 0.6})
        {
        }
    }
}

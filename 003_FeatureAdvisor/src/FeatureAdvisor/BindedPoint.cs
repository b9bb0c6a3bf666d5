/*
 * Small data holders for advice binding. BindedPoint is a source position that AdviceCodeBinder
 * moves as text changes. ComparingContext pairs two elements and records the second one's range,
 * tracked start and end points and current text. AfterParseResult keeps a parsed file with its
 * errors and an optional link to an earlier result.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace FeatureAdvisor
{
    public class BindedPoint
    {
        /// <summary>
        /// True for the end of a range, which stays put when text is inserted exactly at it.
        /// </summary>
        public bool EndPoint;
        public SourcePoint Point;
        public BindedPoint(SourcePoint point, bool endPoint)
        {
            EndPoint = endPoint;
            Point = point;
        }
    }
    public class ComparingContext
    {
        public IElement _FirstNode;
        public IElement _SecondNode;
        public SourceRange _ActualRange;
        public string _ActualCode;
        public BindedPoint _ActualStart;
        public BindedPoint _ActualEnd;

        private void SetActualInfo()
        {
            if (_SecondNode == null)
                return;
            _ActualRange = _SecondNode.FirstRange;
            // The points are bound before the empty check, so even an empty range gets tracked
            // points.
            _ActualStart = AdviceCodeBinder.Instance.BindSourcePoint(_ActualRange.Start, false);
            _ActualEnd = AdviceCodeBinder.Instance.BindSourcePoint(_ActualRange.End, true);
            if (_ActualRange.IsEmpty)
                return;
            ITextBuffer textBuffer = AdvisingHelper.GetTextBuffer(_SecondNode);
            if (textBuffer == null)
                return;
            // Text is read only when the element has a nonempty range and a buffer can be found;
            // otherwise _ActualCode stays null.
            _ActualCode = textBuffer.GetText(_ActualRange);
        }
        public ComparingContext(IElement node1, IElement node2)
        {
            _FirstNode = node1;
            _SecondNode = node2;
            SetActualInfo();
        }
        public bool AreEqual(IElement node1, IElement node2)
        {
            // The match ignores order and compares by reference, so the pair (b, a) matches a
            // context built from (a, b).
            return (ReferenceEquals(node1, _FirstNode) && ReferenceEquals(node2, _SecondNode)) || (ReferenceEquals(node2, _FirstNode) && ReferenceEquals(node1, _SecondNode));
        }
        public override string ToString()
        {
            return string.Format("<{0}, {1}>", _FirstNode, _SecondNode);
        }
    }

    public class AfterParseResult
    {
        public SourceFile FileNode { get; set; }
        public ErrorList ParsingErrors { get; set; }
        public AfterParseResult PrevResult { get; set; }
        public AfterParseResult(SourceFile fileNode, ErrorList parsingErrors)
        {
            FileNode = fileNode;
            ParsingErrors = parsingErrors;
        }
    }
}

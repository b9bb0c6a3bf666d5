/*
 * Two implementations of IDebugScope: DebugScope, built from a parsed language element and the
 * current call stack, and SentinelScope, built from a name only. Both hash by Id and compare by
 * IsSentinel, Id and SentinelId, so instances of the two classes never compare equal. DebugScope's
 * Id mixes the stack depth with the element's full path, so one method at two recursion depths
 * yields two scopes that share a SentinelId. Its trace start and end points come from the
 * element's delimiters or from its first and last statement-like children.
 */
using System;
using System.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    [DebuggerDisplay("{Id}")]
    class DebugScope : IDebugScope
    {
        /// <summary>
        /// An element is required; its name, depth, trace points and file name are computed once
        /// here and held in readonly fields.
        /// </summary>
        public DebugScope(LanguageElement element, ICallStack callStack)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            _Element = element;
            _Name = GetName(element);

            int indexOfFirstNotAnonymousFrame = IndexOfFirstNotAnonymousFrame(callStack);

            // Frames before the first qualifying one add no depth: 10 frames with the first
            // qualifying frame at index 2 give a depth of 8.
            _CallStackDeep = callStack.FrameCount - indexOfFirstNotAnonymousFrame;

            _StartPoint = GetStartPoint(element);
            _EndPoint = GetEndPoint(element);

            _FileName = _Element.FileNode.Name;
        }

        /// <summary>
        /// Returns the index of the first frame that has line info and a file name and is not an
        /// anonymous method call; 0 when there is none, so the depth is then the full FrameCount.
        /// </summary>
        private int IndexOfFirstNotAnonymousFrame(ICallStack callStack)
        {
            for (int frame = 0; frame < callStack.FrameCount; frame++)
            {
                IStackFrame stackFrame = callStack[frame];
                if (stackFrame != null)
                {
                    StackLineInfo lineInfo = stackFrame.StackLineInfo;
                    if (lineInfo is StackLineInfo
                        && !string.IsNullOrEmpty(stackFrame.FileName)
                        && !lineInfo.IsAnonymousMethodCall)
                    {
                        return frame;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// For a delimited block this is the start of its opening delimiter; otherwise the start of
        /// the first statement-like child, then of the first child of any kind; Empty for an
        /// element that is not a DelimiterCapableBlock or a block with no children.
        /// </summary>
        private static SourcePoint GetStartPoint(LanguageElement scope)
        {
            if (scope == null)
                return SourcePoint.Empty;

            var block = scope as DelimiterCapableBlock;
            if (block == null)
                return SourcePoint.Empty;

            if (block.HasDelimitedBlock)
                return block.BlockStart.Start;

            LanguageElement firstStatement = GetFirstStatement(block);
            if (firstStatement == null && block.Nodes.Count > 0)
                firstStatement = (LanguageElement)block.Nodes[0];

            if (firstStatement == null)
                return SourcePoint.Empty;

            return firstStatement.Range.Start;
        }

        /// <summary>
        /// Mirrors GetStartPoint but uses the closing delimiter, and the start of the last
        /// statement-like child rather than its end.
        /// </summary>
        private static SourcePoint GetEndPoint(LanguageElement scope)
        {
            if (scope == null)
                return SourcePoint.Empty;

            var block = scope as DelimiterCapableBlock;
            if (block == null)
                return SourcePoint.Empty;

            if (block.HasDelimitedBlock)
                return block.BlockEnd.Start;

            LanguageElement lastStatement = GetLastStatement(block);
            if (lastStatement == null && block.Nodes.Count > 0)
                lastStatement = (LanguageElement)block.Nodes[block.Nodes.Count - 1];

            if (lastStatement == null)
                return SourcePoint.Empty;

            return lastStatement.Range.Start;
        }

        /// <summary>
        /// Statements, initialized variables and constructor initializers count as statement-like;
        /// the first one in node order is returned.
        /// </summary>
        private static LanguageElement GetFirstStatement(LanguageElement declaration)
        {
            if (declaration == null)
                return null;

            foreach (LanguageElement member in declaration.Nodes)
            {
                if (member is Statement || member is InitializedVariable || member is ConstructorInitializer)
                    return member;
            }
            return null;
        }

        /// <summary>
        /// Keeps overwriting on each match, so the last statement-like child wins; null when there
        /// is none.
        /// </summary>
        private static LanguageElement GetLastStatement(LanguageElement declaration)
        {
            if (declaration == null)
                return null;

            LanguageElement lastStatement = null;
            foreach (LanguageElement member in declaration.Nodes)
            {
                if (member is Statement || member is InitializedVariable || member is ConstructorInitializer)
                    lastStatement = member;
            }
            return lastStatement;
        }

        /// <summary>
        /// Anonymous methods and query expressions take the name of their enclosing method,
        /// property or event, so they share its scope; without such a parent the element keeps its
        /// own path.
        /// </summary>
        private static string GetName(LanguageElement element)
        {
            if (element is IAnonymousMethodExpression || element is IQueryExpression)
                element = element.GetParentMethodOrPropertyOrEvent() ?? element;

            return element.GetFullPath();
        }

        /// <summary>
        /// int.GetHashCode returns the value itself, so Id is depth XOR name hash; the same name at
        /// depths 3 and 4 gives different Ids.
        /// </summary>
        public int Id
        {
            get { return _CallStackDeep.GetHashCode() ^ _Name.GetHashCode(); }
        }

        /// <summary>
        /// Ignores depth, so every depth of one member shares this value.
        /// </summary>
        public int SentinelId
        {
            get { return _Name.GetHashCode(); }
        }

        public string Name
        {
            get { return _Name; }
        }

        public SourceRange Range
        {
            get { return _Element.Range; }
        }

        public int StartTraceLine
        {
            get { return _StartPoint.Line; }
        }

        public int StartTraceColumn
        {
            get { return _StartPoint.Offset; }
        }

        public int EndTraceLine
        {
            get { return _EndPoint.Line; }
        }

        public int EndTraceColumn
        {
            get { return _EndPoint.Offset; }
        }

        public string FileName
        {
            get { return _FileName; }
        }

        public bool IsSentinel
        {
            get { return false; }
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IDebugScope);
        }

        /// <summary>
        /// Requires the same kind, Id and SentinelId; the two-argument Equals is object.Equals,
        /// which compares the boxed ints by value.
        /// </summary>
        public bool Equals(IDebugScope other)
        {
            if (other == null)
                return false;

            return IsSentinel == other.IsSentinel && Equals(Id, other.Id) && Equals(SentinelId, other.SentinelId);
        }

        private readonly int _CallStackDeep;
        private readonly string _Name;
        private readonly string _FileName;
        private readonly LanguageElement _Element;
        private readonly SourcePoint _EndPoint;
        private readonly SourcePoint _StartPoint;
    }

    /// <summary>
    /// Scope identified by name alone: Id equals SentinelId, and the -1 trace positions, empty
    /// range and empty file name mark it as having no source location.
    /// </summary>
    [DebuggerDisplay("{Id}")]
    class SentinelScope : IDebugScope
    {
        private readonly string _Name;

        public SentinelScope(string name)
        {
            _Name = name;
        }

        public int Id
        {
            get { return _Name.GetHashCode(); }
        }

        public int SentinelId
        {
            get { return _Name.GetHashCode(); }
        }

        public string Name
        {
            get { return _Name; }
        }

        public SourceRange Range
        {
            get { return SourceRange.Empty; }
        }

        public int StartTraceLine
        {
            get { return -1; }
        }

        public int StartTraceColumn
        {
            get { return -1; }
        }

        public int EndTraceLine
        {
            get { return -1; }
        }

        public int EndTraceColumn
        {
            get { return -1; }
        }

        public string FileName
        {
            get { return string.Empty; }
        }

        public bool IsSentinel
        {
            get { return true; }
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IDebugScope);
        }

        public bool Equals(IDebugScope other)
        {
            if (other == null)
                return false;

            return IsSentinel == other.IsSentinel && Equals(Id, other.Id) && Equals(SentinelId, other.SentinelId);
        }
    }
}

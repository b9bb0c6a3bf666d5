/*
 * Represents a debug scope tied to a syntax node in an open text document, with trace start and
 * end positions and the call stack captured for it. A scope's identity is the hash of its name.
 * Two scopes are equal when their sentinel flags, Ids and document instances match and their call
 * stacks match frame by frame from the outermost frame inward. GetHashCode and Equals both rest on
 * Id, so equal scopes hash alike.
 */
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.TextEditor;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

using System;
using System.Diagnostics;
using System.Linq;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    [DebuggerDisplay("{Id}")]
    internal class CodeScope : IDebugScope, IEquatable<IDebugScope>
    {
        readonly SyntaxNode node;
        readonly LinePosition start;
        readonly LinePosition end;

        /// <summary>
        /// Document, node and call stack must be non-null; name is not checked here.
        /// </summary>
        public CodeScope(ITextDocument textDocument, SyntaxNode node, string name, LinePosition start, LinePosition end, ICallStack callStack)
        {
            if(textDocument == null)
                throw new ArgumentNullException("textDocument");

            if(node == null)
                throw new ArgumentNullException("node");

            if(callStack == null)
                throw new ArgumentNullException("callStack");

            TextDocument = textDocument;
            this.node = node;
            CallStack = callStack;
            Name = name;
            this.start = start;
            this.end = end;
            // The file path is read once from the node's syntax tree and kept.
            FileName = this.node.SyntaxTree.FilePath;
        }

        public int Id { get { return Name.GetHashCode(); } }
        public string Name { get; }
        public ICallStack CallStack { get; }
        public TextSpan Span { get { return node.Span; } }
        public int StartTraceLine { get { return start.Line; } }
        public int StartTraceColumn { get { return start.Character; } }
        public int EndTraceLine { get { return end.Line; } }
        public int EndTraceColumn { get { return end.Character; } }
        public string FileName { get; }
        public ITextDocument TextDocument { get; }
        public bool IsSentinel { get { return false; } }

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
            if(other == null)
                return false;

            if(System.Object.ReferenceEquals(this, other))
                return true;

            // Scopes with the same name in the same document instance are told apart only by their
            // call stacks.
            return (IsSentinel == other.IsSentinel)
                && Object.Equals(Id, other.Id)
                && Object.ReferenceEquals(TextDocument, other.TextDocument)
                && AreCallStackNested(CallStack, other.CallStack);
        }

        /// <summary>
        /// Frames are walked from the last index toward the first, over the shorter stack's length.
        /// For counts 5 and 4 the pairs are 4/3, 3/2, 2/1 and 1/0, so the longer stack's first
        /// frame is never compared. Counts may differ only when either first frame is an anonymous
        /// method call.
        /// </summary>
        static bool AreCallStackNested(ICallStack callStack1, ICallStack callStack2)
        {
            if(callStack1 == null || callStack2 == null)
                return false;

            if(ReferenceEquals(callStack1, callStack2))
                return true;

            var count1 = callStack1.FrameCount;
            var count2 = callStack2.FrameCount;

            // NOTE: Frame counts may differ when the top frame is an anonymous method call.
            if(count1 != count2
                && !callStack1.FirstFrame.StackLineInfo.IsAnonymousMethodCall
                && !callStack2.FirstFrame.StackLineInfo.IsAnonymousMethodCall)
                return false;

            var count = Math.Min(count1, count2);
            for(var i = 0; i < count; i++)
            {
                var frame1 = callStack1[count1 - i - 1];
                var frame2 = callStack2[count2 - i - 1];

                // Two null frames at the same depth count as matching; one null frame is a
                // mismatch.
                if(frame1 != null || frame2 != null)
                {
                    if(frame1 == null || frame2 == null)
                        return false;

                    // Only frame names are compared, so the same method at different lines still
                    // matches.
                    if(!frame1.Name.Equals(frame2.Name))
                        return false;
                }
            }

            return true;
        }
    }
}

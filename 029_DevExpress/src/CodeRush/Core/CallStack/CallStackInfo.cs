/*
 * Holds an ordered list of parsed stack lines, built empty and filled with Add or copied from a
 * sequence, and read through Count, the indexer or enumeration. FromString turns text into such a
 * list by trying the stack-trace parser first and falling back to the call-stack-string parser,
 * timing the work when profiling asks for it.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.Core.CallStack
{
    public class CallStackInfo : IEnumerable<StackLineInfo>
    {
        readonly List<StackLineInfo> _StackLines;
        public CallStackInfo()
        {
            _StackLines = new List<StackLineInfo>();
        }
        public CallStackInfo(IEnumerable<StackLineInfo> stackLines)
        {
            // The List constructor copies the sequence, so later changes to the source sequence do
            // not affect this instance.
            _StackLines = new List<StackLineInfo>(stackLines);
        }
        public int Count
        {
            get
            {
                return _StackLines.Count;
            }
        }

        public StackLineInfo this[int index]
        {
            get
            {
                return _StackLines[index];
            }
        }

        public IEnumerator<StackLineInfo> GetEnumerator()
        {
            return _StackLines.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _StackLines.GetEnumerator();
        }

        public void Add(StackLineInfo stackLine)
        {
            _StackLines.Add(stackLine);
        }

        public static CallStackInfo FromString(string input)
        {
            IProfilingTask task = CodeRush.Profiling != null && CodeRush.Profiling.NeedProfileParsing ? CodeRush.Profiling.Task("Parsing call stack string") : null;
            try
            {
                // A null from ParseStackTrace selects the second parser; if both return null,
                // FromString returns null.
                CallStackInfo result = CallStackParser.ParseStackTrace(input) ?? CallStackParser.ParseCallStackString(input);
                return result;
            }
            finally
            {
                // The finally ends the profiling task even when a parser throws.
                if(task != null)
                    CodeRush.Profiling.EndTask(task);
            }
        }
    }
}

/*
 * Represents a placeholder debug scope identified only by a number parsed from its name. It has no
 * document, call stack or position, and reports -1 for each trace coordinate and an empty default
 * span.
 */
using System;
using System.Diagnostics;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    [DebuggerDisplay("Sentinel {Id}")]
    class SentinelScope : IDebugScope, IEquatable<IDebugScope>
    {
        public SentinelScope(string name)
        {
            Name = name;
            // int.Parse throws unless the name is an integer: "7" gives Id 7, while "abc" fails in
            // the constructor.
            Id = int.Parse(name);
        }

        public string Name { get; }
        public int Id { get; }
        public TextSpan Span => default(TextSpan);
        public int StartTraceLine => -1;
        public int StartTraceColumn => -1;
        public int EndTraceLine => -1;
        public int EndTraceColumn => -1;
        public ITextDocument TextDocument => null;
        public bool IsSentinel => true;
        public ICallStack CallStack => null;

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

            if (ReferenceEquals(this, other))
                return true;

            // Since IsSentinel is always true here, only another sentinel with the same Id
            // matches, which agrees with GetHashCode returning Id.
            return (IsSentinel == other.IsSentinel)
                && Equals(Id, other.Id);
        }
    }
}

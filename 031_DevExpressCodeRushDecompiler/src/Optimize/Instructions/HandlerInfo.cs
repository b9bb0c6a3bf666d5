/*
 * An immutable handler range with its kind and catch type; End is exclusive, so offset 20 with
 * length 10 gives End 30, where the HandlerEnd marker goes.
 */
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct HandlerInfo {
        public HandlerInfo(int start, int length, ExceptionRegionKind kind, Handle catchType) {
            this.Start = start;
            this.End = start + length;
            this.Kind = kind;
            this.CatchType = catchType;
        }

        public int Start { get; }
        public int End { get; }
        public ExceptionRegionKind Kind { get; }
        public Handle CatchType { get; }
    }
}

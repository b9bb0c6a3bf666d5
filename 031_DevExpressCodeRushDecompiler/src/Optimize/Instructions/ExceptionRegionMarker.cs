/*
 * A zero-width block marking a try or handler boundary at one IL offset. Start and End are both
 * that offset, so Split can insert it between real blocks without covering any code. Try markers
 * keep the default HandlerInfo. BuildSyntaxNodes always throws, so calling it on a marker fails.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct ExceptionRegionMarker : IExceptionRegionMarker {
        private int position;

        public ExceptionRegionMarker(int position, ExceptionRegionMarkerKind kind, TryInfo tryInfo, HandlerInfo handlerInfo = default(HandlerInfo)) {
            this.position = position;
            this.Kind = kind;
            this.TryInfo = tryInfo;
            this.HandlerInfo = handlerInfo;
        }

        public int End {
            get {
                return position;
            }
        }

        public int Start {
            get {
                return position;
            }
        }

        public ExceptionRegionMarkerKind Kind { get; }
        public TryInfo TryInfo { get; }
        public HandlerInfo HandlerInfo { get;  }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            throw new System.Exception();
        }
    }
}

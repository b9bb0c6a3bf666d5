/*
 * A try range with an exclusive End; its field-wise struct equality lets BlockBuilder group the
 * handlers of one try.
 */
namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct TryInfo {
        public TryInfo(int start, int length) {
            this.Start = start;
            this.End = start + length;
        }

        public int Start { get; }
        public int End { get; }
    }
}

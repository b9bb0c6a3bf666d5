/*
 * Converts ISyntaxData into FormattedLine objects, lazily, one per syntax line. For each line, the
 * classified spans are clipped to [0, line length), the gaps between them are filled with
 * whitespace spans made of spaces, and the list is handed to FormattedLine with Interop. The
 * container picks this formatter only for ISyntaxData content.
 */
namespace CR_ContinuousTesting.UI.View.CodeView {
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.CodeRush.StructuralParser;

    public class SyntaxFormatter : IDataFormatter {
        #region Fields and Properties
        ICodeRushInterop interop;
        public ICodeRushInterop Interop {
            get { return interop; }
            set { interop = value; }
        }
        #endregion Fields and Properties

        #region Methods
        static IEnumerable<ClassifiedSpan> AddWhiteSpaces(TextSpan initialSpan, IEnumerable<ClassifiedSpan> spans) {
            // An empty line span, or a first span without a type, turns the whole line into a
            // single whitespace span.
            if(initialSpan.IsEmpty || string.IsNullOrEmpty(spans.FirstOrDefault().Type)) {
                TextSpan span = TextSpan.FromBounds(initialSpan.Start, initialSpan.End);
                yield return new ClassifiedSpan(new string(' ', span.Length), span, "whitespace");
                yield break;
            }

            int current = initialSpan.Start;
            foreach(ClassifiedSpan span in spans) {
                int next = span.TextSpan.Start;

                if(current < next) {
                    TextSpan trimmedSpan = TextSpan.FromBounds(current, next);
                    yield return new ClassifiedSpan(new string(' ', trimmedSpan.Length),
                        trimmedSpan, "whitespace");
                }

                yield return span;
                current = span.TextSpan.End;
            }

            if(current < initialSpan.End) {
                TextSpan trimmedSpan = TextSpan.FromBounds(current, initialSpan.End);
                yield return new ClassifiedSpan(new string(' ', trimmedSpan.Length),
                    trimmedSpan, "whitespace");
            }
        }
        /// <summary>
        /// Spans with no overlap are dropped. Partly overlapping spans get the clipped position but
        /// keep their full Text.
        /// </summary>
        IEnumerable<ClassifiedSpan> TrimBySpan(TextSpan trimSpan, IEnumerable<ClassifiedSpan> spans) {
            foreach(ClassifiedSpan span in spans) {
                TextSpan? intersect = trimSpan.Intersection(span.TextSpan);
                if(intersect.HasValue && intersect.HasValue) {
                    TextSpan spanInside = intersect.Value;
                    if(spanInside == span.TextSpan)
                        yield return span;
                    else
                        yield return new ClassifiedSpan(span.Text, spanInside, span.Type);
                }
            }
        }
        public virtual IEnumerable<IFormattedLine> GetFormattedLines(object data) {
            ISyntaxData syntaxData = data as ISyntaxData;
            if(syntaxData == null || syntaxData.Lines == null)
                yield break;

            foreach(ISyntaxLine line in syntaxData.Lines) {
                // Positions are line-relative, so the clip and the gap filling work from column 0.
                TextSpan lineSpan = new TextSpan(0, line.Length);
                IEnumerable<ClassifiedSpan> spans = TrimBySpan(lineSpan, line.Spans);
                spans = AddWhiteSpaces(lineSpan, spans);
                yield return new FormattedLine(line.Number, line.Length, spans.ToList(), Interop);
            }
        }
        public virtual bool SupportsType(object data) {
            return data is ISyntaxData;
        }
        #endregion Methods
    }
}

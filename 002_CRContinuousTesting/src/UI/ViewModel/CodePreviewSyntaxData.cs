/*
 * Builds the preview data for one source file: the text is split into lines that are tokenized one
 * by one through the interop, and the coverable sequences of the given methods become line spans.
 * Each span lands in either the covered or the not-covered list, and also in the active list when
 * its method is in the active set. UpdateActiveSpans swaps the active set and rebuilds the span
 * lists from the stored methods without re-tokenizing the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CR_ContinuousTesting.UI.View.CodeView;
using CR_ContinuousTesting.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ContinuousTesting.UI.ViewModel
{
    public class CodePreviewSyntaxData : ISyntaxData
    {
        readonly ICodeRushInterop interop;
        readonly IEnumerable<IMethodInfo> infos;
        IEnumerable<IMethodInfo> activeInfos;
        List<ISyntaxLine> lines;
        List<LineTextSpan> activeSpans;
        List<LineTextSpan> coveredSpans;
        List<LineTextSpan> notCoveredSpans;

        public CodePreviewSyntaxData(ICodeRushInterop interop, string code,string language, IEnumerable<IMethodInfo> activeInfos, IEnumerable<IMethodInfo> infos)
        {
            this.interop = interop;
            this.activeInfos = activeInfos;
            this.infos = infos;
            activeSpans = new List<LineTextSpan>();
            coveredSpans = new List<LineTextSpan>();
            notCoveredSpans = new List<LineTextSpan>();
            SetLines(code, language);
            UpdateSpans();
        }

        public IEnumerable<LineTextSpan> ActiveSpans
        {
            get
            {
                return activeSpans;
            }
        }

        public IEnumerable<LineTextSpan> CoveredSpans
        {
            get
            {
                return coveredSpans;
            }
        }

        public IEnumerable<LineTextSpan> NotCoveredSpans
        {
            get
            {
                return notCoveredSpans;
            }
        }

        public IEnumerable<ISyntaxLine> Lines
        {
            get
            {
                return lines;
            }
        }

        LineTextSpan? GetTextSpan(SequencePoint sequence)
        {
            if (sequence == null) return null;
            if (sequence.StartColumn >= sequence.EndColumn) return null;
            TextSpan span = TextSpan.FromBounds(sequence.StartColumn - 1, sequence.EndColumn - 1);
            LineTextSpan result = new LineTextSpan(sequence.StartRow - 1, span);
            if (result.Line < 0) return null;
            return result;
        }

        private void SetLines(string code, string language)
        {
            // With null or empty code, lines stays null and Lines returns null.
            if (string.IsNullOrEmpty(code))
                return;
            lines = new List<ISyntaxLine>();
            // Splitting on LF and trimming CR handles both line endings. Blank or untokenizable
            // lines are skipped but keep their index, so Number stays the real 0-based line index.
            var codeLines = code.Split('\n').Select(s => s.TrimEnd('\r')).ToList();
            for (int i = 0; i < codeLines.Count; i++)
            {
                var codeLine = codeLines[i];
                if (string.IsNullOrEmpty(codeLine))
                    continue;
                var tokens = interop.GetTokens(codeLine, language);
                if (tokens == null)
                    continue;
                lines.Add(new CodePreviewSyntaxLine(i, codeLine.Length, tokens, language));
            }
        }
        private void UpdateSpans()
        {
            // Returns before clearing, so with either set null the lists keep what they held,
            // which is empty right after construction.
            if (infos == null || activeInfos == null)
                return;
            coveredSpans.Clear();
            notCoveredSpans.Clear();
            activeSpans.Clear();
            foreach (var info in infos)
            {
                bool isActive = activeInfos.Contains(info);
                foreach (var sequence in info.CoverableSequences)
                {
                    var span = GetTextSpan(sequence);
                    if (!span.HasValue)
                        continue;
                    LineTextSpan lineSpan = span.Value;
                    if (sequence.IsCovered)
                        coveredSpans.Add(lineSpan);
                    else notCoveredSpans.Add(lineSpan);
                    if (isActive)
                        activeSpans.Add(lineSpan);
                }
            }
        }    
        public void UpdateActiveSpans(IEnumerable<IMethodInfo> activeInfos)
        {
            this.activeInfos = activeInfos;
            UpdateSpans();
        }

        public int GetFirstLine(IMethodInfo info)
        {
            TextRange span  = info.SequencesSpan;
            int line = span.Start.Line - 1;
            const int lineOffset = 1;
            return Math.Max(line - lineOffset, 0);
        }
    }
}

/*
 * Collects source ranges, each paired with replacement code, and draws them into a refactoring
 * preview. In the preview, each range is struck through and its code is shown at the range's top.
 * Duplicate ranges are ignored on add, so the first code registered for a range is the one shown.
 */
#region Using Directives

using System.Collections.Generic;

using DevExpress.Refactor.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Common;

#endregion

namespace Refactor_InlineMethod
{
    public sealed class PreviewInfo
    {
        private Dictionary<SourceRange, string> _PreviewRangeAndCodeDictionary;
        public PreviewInfo()
        {
            _PreviewRangeAndCodeDictionary = new Dictionary<SourceRange, string>();
        }

        public void AddPreview(SourceRange range, string code)
        {
            // A range already present keeps its original code, and later additions for it are
            // dropped.
            if (!_PreviewRangeAndCodeDictionary.ContainsKey(range))
                _PreviewRangeAndCodeDictionary.Add(range, code);
        }

        public void DrawPreview(PrepareContentPreviewEventArgs ea)
        {
            if (!CanDrawPrevew())
                return;

            foreach (KeyValuePair<SourceRange, string> kvp in _PreviewRangeAndCodeDictionary)
            {
                string code = kvp.Value;

                SourceRange range = kvp.Key;

                // Empty ranges are skipped entirely, with no code preview and no strikethrough.
                if (range.IsEmpty)
                    continue;

                // Null or empty code means a pure deletion, so the range is still struck through
                // but no code is drawn.
                if (!string.IsNullOrEmpty(code))
                {
                    code = CorrectCodeIfNeeded(code);
                    ea.AddCodePreview(range.Top, code);
                }

                ea.AddStrikethrough(range);
            }
        }

        private bool CanDrawPrevew()
        {
            return _PreviewRangeAndCodeDictionary != null && _PreviewRangeAndCodeDictionary.Count > 0;
        }

        private string CorrectCodeIfNeeded(string code)
        {
            string[] lines = CodeRush.StrUtil.SplitLines(code);
            // Code longer than ten lines is cut to its first ten, each ending in CRLF, followed by
            // "...". For example, 25 lines become 10 lines plus "...", while exactly 10 lines pass
            // unchanged.
            if (lines != null && lines.Length > 10)
            {
                string preview = string.Empty;
                for (int index = 0; index < 10; index++)
                {
                    preview += lines[index] + "\r\n";
                }

                preview += "...";
                return preview;
            }

            return code;
        }
    }
}

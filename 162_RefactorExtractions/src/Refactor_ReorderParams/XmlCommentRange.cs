using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderParams
{
    /// <summary>
    /// The XML doc comment of a method being reordered: its param tags follow the declaration's order, and
    /// a parameter that becomes the return value (or the return value that becomes a parameter) moves its
    /// text between a param tag and the returns tag. Each change starts from the comment as it was found,
    /// so the declaration's whole current order is given every time.
    /// </summary>
    public class XmlCommentRange
    {
        static readonly Regex _LinePrefix = new Regex(@"^(\s*(///|'''))(.*)$");
        static readonly Regex _ParamStart = new Regex(@"^\s*<param\s+name\s*=\s*""([^""]*)""");
        static readonly Regex _ReturnsStart = new Regex(@"^\s*<returns\b");

        CodeRange _CodeRange;
        string _LineTerminator;
        string _FirstPrefix;
        string _Prefix;
        List<string> _Lines;
        Dictionary<string, List<string>> _ParamBlocks = new Dictionary<string, List<string>>();
        List<string> _ParamOrder = new List<string>();
        int _ParamsLine = -1;
        List<string> _ReturnsBlock;
        int _ReturnsLine = -1;

        XmlCommentRange(CodeRange codeRange)
        {
            _CodeRange = codeRange;
            ReadComment(codeRange.Text);
        }

        /// <summary>The method's doc comment as a range of the editor, or null where the method has none.</summary>
        public static XmlCommentRange FromMethod(CodeEditor codeEditor, Method method)
        {
            if (codeEditor == null || method == null || method.DocComment == null)
                return null;
            SourceRange range = method.DocComment.Range;
            if (range.IsEmpty)
                return null;
            CodeRange codeRange = codeEditor.CreateCodeRange(range, false);
            if (codeRange == null)
                return null;
            return new XmlCommentRange(codeRange);
        }

        /// <summary>Splits the comment into its lines' prefixes and contents, and finds the param and returns tags.</summary>
        void ReadComment(string text)
        {
            _LineTerminator = text.Contains("\r\n") ? "\r\n" : "\n";
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            _Lines = new List<string>();
            for (int i = 0; i < lines.Length; i++)
            {
                Match match = _LinePrefix.Match(lines[i]);
                string prefix = match.Success ? match.Groups[1].Value : string.Empty;
                if (i == 0)
                    _FirstPrefix = prefix;
                else if (_Prefix == null)
                    _Prefix = prefix;
                _Lines.Add(match.Success ? match.Groups[3].Value : lines[i]);
            }
            if (_Prefix == null)
                _Prefix = _FirstPrefix;

            for (int i = 0; i < _Lines.Count; i++)
            {
                Match param = _ParamStart.Match(_Lines[i]);
                if (param.Success)
                {
                    if (_ParamsLine < 0)
                        _ParamsLine = i;
                    List<string> block = ReadBlock(ref i, "</param>");
                    if (!_ParamBlocks.ContainsKey(param.Groups[1].Value))
                    {
                        _ParamBlocks.Add(param.Groups[1].Value, block);
                        _ParamOrder.Add(param.Groups[1].Value);
                    }
                }
                else if (_ReturnsBlock == null && _ReturnsStart.IsMatch(_Lines[i]))
                {
                    _ReturnsLine = i;
                    _ReturnsBlock = ReadBlock(ref i, "</returns>");
                }
            }
        }

        /// <summary>The lines of a tag from the line at index to the one that closes it (or ends the tag itself); index ends on its last line.</summary>
        List<string> ReadBlock(ref int index, string closing)
        {
            List<string> block = new List<string>();
            for (; index < _Lines.Count; index++)
            {
                block.Add(_Lines[index]);
                if (_Lines[index].Contains(closing) || _Lines[index].TrimEnd().EndsWith("/>"))
                    break;
            }
            return block;
        }

        /// <summary>The text of a tag's lines with another tag name (and a name attribute where one is given).</summary>
        static List<string> Retag(List<string> block, string oldTag, string newTag, string newName)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < block.Count; i++)
            {
                string line = block[i];
                if (i == 0)
                    line = Regex.Replace(line, @"<" + oldTag + @"\b(\s+name\s*=\s*""[^""]*"")?", "<" + newTag + (newName == null ? string.Empty : " name=\"" + newName + "\""));
                line = line.Replace("</" + oldTag + ">", "</" + newTag + ">");
                result.Add(line);
            }
            return result;
        }

        /// <summary>
        /// Writes the param tags in the order of paramNames (the return value's name among them is skipped, its
        /// text goes to the returns tag where the operation moves it there); a name with no tag of its own that
        /// was the return value takes the returns tag's text.
        /// </summary>
        public void ChangeParamsOrder(StringCollection paramNames, string returnParamName, ReturnParamOperation returnValueOperation)
        {
            if (_CodeRange == null || paramNames == null || (_ParamsLine < 0 && _ReturnsBlock == null))
                return;

            bool returnMoves = returnValueOperation == ReturnParamOperation.TakeParameter
                || returnValueOperation == ReturnParamOperation.PutParameter
                || returnValueOperation == ReturnParamOperation.ChangeParameters;
            List<string> paramLines = new List<string>();
            List<string> returnsBlock = _ReturnsBlock;
            bool returnsTaken = false;
            foreach (string name in paramNames)
            {
                if (!string.IsNullOrEmpty(returnParamName) && name == returnParamName)
                {
                    if (returnMoves && _ParamBlocks.ContainsKey(name))
                        returnsBlock = Retag(_ParamBlocks[name], "param", "returns", null);
                    continue;
                }
                if (_ParamBlocks.ContainsKey(name))
                    paramLines.AddRange(_ParamBlocks[name]);
                else if (returnMoves && _ReturnsBlock != null && !returnsTaken)
                {
                    paramLines.AddRange(Retag(_ReturnsBlock, "returns", "param", name));
                    returnsTaken = true;
                }
            }
            // tags of names the declaration no longer has stay, after the others
            foreach (string name in _ParamOrder)
                if (!paramNames.Contains(name))
                    paramLines.AddRange(_ParamBlocks[name]);
            if (returnsTaken && returnsBlock == _ReturnsBlock)
                returnsBlock = null;

            List<string> lines = new List<string>();
            bool returnsWritten = false;
            for (int i = 0; i < _Lines.Count; i++)
            {
                if (i == _ParamsLine)
                {
                    lines.AddRange(paramLines);
                    if (_ReturnsLine < 0 && returnsBlock != null)
                    {
                        lines.AddRange(returnsBlock);
                        returnsWritten = true;
                    }
                }
                if (i == _ReturnsLine)
                {
                    if (returnsBlock != null)
                        lines.AddRange(returnsBlock);
                    returnsWritten = true;
                    if (_ParamsLine < 0)
                        lines.AddRange(paramLines);
                }
                if (IsInBlock(i))
                    continue;
                lines.Add(_Lines[i]);
            }
            if (!returnsWritten && returnsBlock != null)
                lines.AddRange(returnsBlock);

            StringBuilder text = new StringBuilder();
            for (int i = 0; i < lines.Count; i++)
            {
                if (i > 0)
                    text.Append(_LineTerminator);
                text.Append(i == 0 ? _FirstPrefix : _Prefix).Append(lines[i]);
            }
            _CodeRange.Text = text.ToString();
        }

        /// <summary>True where the line belongs to a param or the returns tag as the comment was found.</summary>
        bool IsInBlock(int line)
        {
            for (int i = 0; i < _Lines.Count; i++)
            {
                Match param = _ParamStart.Match(_Lines[i]);
                bool isReturns = i == _ReturnsLine;
                if (!param.Success && !isReturns)
                    continue;
                int length = isReturns ? _ReturnsBlock.Count : _ParamBlocks.ContainsKey(param.Groups[1].Value) ? CountBlock(i, "</param>") : 1;
                if (line >= i && line < i + length)
                    return true;
                i += length - 1;
            }
            return false;
        }

        int CountBlock(int start, string closing)
        {
            int i = start;
            return ReadBlock(ref i, closing).Count;
        }

        public void ClearFields()
        {
            _CodeRange = null;
            _ParamBlocks.Clear();
            _ParamOrder.Clear();
            _ReturnsBlock = null;
        }

        public CodeRange CodeRange { get { return _CodeRange; } }
    }
}

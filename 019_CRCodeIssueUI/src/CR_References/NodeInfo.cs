/*
 * Wraps a parsed code element as the data behind one row of the references tree, working out its
 * display text, position, icon, node kind and tokens lazily and caching each on first use. Create
 * treats the element as a reference only when a line reader is passed and the element has a name
 * range. For a reference, the first text read pulls its source line through the reader and splits
 * it around the referenced name into left, center and right parts; other elements show a name or a
 * source line. GetTotalRefCount sums references over a tree node's children and caches the total.
 */
namespace CR_References
{
    using System;
    using System.IO;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

    public class NodeInfo
    {
        private NodeInfo()
        {
        }

        /// <summary>
        /// Passes no reader, so the result is never a reference and shows element display text.
        /// </summary>
        public static NodeInfo Create(IElement element, int index)
        {
            return Create(null, element, index);
        }

        /// <summary>
        /// Returns null for a null element; index is stored unchanged as FileIndex.
        /// </summary>
        public static NodeInfo Create(LineReaderBase helper, IElement element, int index)
        {
            if (element == null)
                return null;
            NodeInfo result = new NodeInfo();
            result._Element = element;
            if (helper != null && element.NameRanges.Count > 0)
            {
                result._IsReference = true;
                result._LineReader = helper;
            }
            result._FileIndex = index;
            return result;
        }

        private void CalculateLineAndOffset()
        {
            // Without a reader or name range, line and offset become 0 rather than staying -1, so
            // the getters don't call this again.
            if (_LineReader == null || _Element == null || _Element.NameRanges == null || _Element.NameRanges.Count == 0)
            {
                _Line = 0;
                _Offset = 0;
                return;
            }
            // Position is the start of the element's first name range.
            TextPoint point = (TextPoint)_Element.NameRanges[0].Start;
            _Line = point.Line;
            _Offset = point.Offset;
        }

        private void CalculateText()
        {
            // Marked done before the work starts, so the text is built at most once even when a
            // branch below leaves some parts empty.
            _AlreadyCalculatedText = true;
            if (_LineReader != null)
            {
                // Line must be read before the reader is cleared on the next line, because
                // CalculateLineAndOffset yields 0 once the reader is null.
                string line = _LineReader.GetLineText(Line);
                _LineReader = null;
                SourceRange range = GetReferenceNameRange(_Element);
                // Range offsets are treated as one-based, hence the minus one; for the line
                // "foo(bar)" with offsets 5 to 8, startIndex 4 and endIndex 7 give left "foo(",
                // center "bar" and right ")".
                int startIndex = range.Start.Offset - 1;
                int endIndex = range.End.Offset - 1;
                // When either index lies outside the line, the whole line becomes center text and
                // IsNotSplit stays true.
                if (IndexesAreValid(line, startIndex, endIndex))
                {
                    // Assigned through the LeftText setter, which trims leading spaces and tabs,
                    // so indentation is dropped from the display.
                    LeftText = line.Substring(0, startIndex);
                    CenterText = line.Substring(startIndex, endIndex - startIndex);
                    RightText = line.Substring(endIndex);
                }
                else
                    CenterText = line;

            }
            else
            {
                // Non-reference nodes get no left/right split, only a display string.
                CenterText = GetElementDisplayText();
            }
        }

        /// <summary>
        /// A tree node with no children counts as one, as does a node of Reference type; otherwise
        /// the children's totals are summed recursively, skipping children whose Tag is not a
        /// NodeInfo. Example: a group with two leaf children and one child group holding three
        /// leaves gives 2 + 3 = 5. The sum is cached in _ChildRefCount and not reset, so later
        /// changes to the children are not reflected.
        /// </summary>
        public int GetTotalRefCount(TreeListNode node)
        {
            if (node.Nodes.FirstNode == null)
                return 1;
            if (_ChildRefCount >= 0)
                return _ChildRefCount;
            if (this.NodeType == NodeType.Reference)
                return 1;
            int result = 0;
            foreach (TreeListNode child in node.Nodes)
            {
                if (child == null)
                    continue;
                NodeInfo nodeInfo = child.Tag as NodeInfo;
                if (nodeInfo != null)
                    result += nodeInfo.GetTotalRefCount(child);
            }
            _ChildRefCount = result;
            return result;
        }

        /// <summary>
        /// Reads the whole file from disk on every call; a null or missing file gives an empty
        /// string.
        /// </summary>
        private static string GetCodeLine(SourceFile file, int lineNumber)
        {
            if (file == null)
                return string.Empty;
            string fileName = file.Name;
            if (!File.Exists(fileName))
                return string.Empty;

            string result = string.Empty;
            using (StreamReader sr = new StreamReader(fileName))
            {
                string contents = sr.ReadToEnd();
                result = CodeRush.StrUtil.GetLineText(contents, lineNumber);
            }
            return result;
        }

        private string GetElementDisplayText()
        {
            if (_Element == null)
                return string.Empty;

            // An accessor inside a property shows as "Name (getter)" when it is the property's get
            // method and "Name (setter)" otherwise; other members show their plain name.
            if (_Element is IMemberElement)
            {
                IPropertyElement property = _Element.Parent as IPropertyElement;
                if (property != null)
                {
                    if (property.GetMethod == _Element)
                        return property.Name + " (getter)";
                    else
                        return property.Name + " (setter)";
                }
                else
                    return _Element.Name;
            }
            else if (_Element is INamespaceElement || _Element is ISourceFile || MemberFilter.IsMember(_Element))
                return _Element.Name;

            // Remaining elements show the source line of their first name range, taken from the
            // open document when there is one and from disk otherwise.
            string text = string.Empty;
            if ((_Element.Files.Count > 0) && (_Element.NameRanges.Count > 0))
            {
                SourceRange nameRange = (SourceRange)_Element.NameRanges[0];
                SourceFile file = (SourceFile)_Element.Files[0];
                TextDocument document = (TextDocument)((LanguageElement)file).Document;
                if (document != null)
                    text = document.GetText(nameRange.Start.Line);
                else
                {
                    SourcePoint start = nameRange.Start;
                    text = GetCodeLine(SourceModelUtils.GetSourceFileProxy(file), start.Line);
                }
            }
            // An empty or null line falls back to the element name, and a null name to an empty
            // string, so the result is never null.
            if ((text == null) || (text == string.Empty))
                text = _Element.Name;
            if (text == null)
                text = string.Empty;
            return text;
        }

        /// <summary>
        /// For method call expressions and statements that have a Source, the Source's first name
        /// range is used instead of the call's own; if that range is empty, the element's first
        /// name range is kept.
        /// </summary>
        public static SourceRange GetReferenceNameRange(IElement element)
        {
            if (element == null)
                return SourceRange.Empty;
            SourceRange result = (SourceRange)element.NameRanges[0];
            IElement source = GetSourceElement(element);
            if (source == null)
                return result;
            result = (SourceRange)source.NameRanges[0];
            if (result.IsEmpty)
                result = (SourceRange)element.NameRanges[0];
            return result;
        }

        private static IElement GetSourceElement(IElement reference)
        {
            if (reference is IMethodCallExpression)
            {
                IMethodCallExpression methodCallExpression = (IMethodCallExpression)reference;
                if (methodCallExpression.Source != null)
                    return methodCallExpression.Source;
            }
            else if (reference is IMethodCallStatement)
            {
                IMethodCallStatement methodCallExpression = (IMethodCallStatement)reference;
                if (methodCallExpression.Source != null)
                    return methodCallExpression.Source;
            }

            // Non-call elements, and calls without a Source, map to themselves.
            return reference;
        }

        private static bool IsValidIndex(string line, int index)
        {
            if (line == null || line.Length == 0)
                return false;
            return (index >= 0) && (index < line.Length);
        }

        /// <summary>
        /// Start must lie inside the line and end - 1 as well, so end may equal the line length and
        /// the center part can reach the end of the line; for a line of length 8, start 4 and end 8
        /// pass.
        /// </summary>
        private static bool IndexesAreValid(string line, int start, int end)
        {
            if (line == null || line.Length == 0)
                return false;
            return (IsValidIndex(line, start) && (IsValidIndex(line, end - 1)));
        }

        internal void SetSummary(string summary)
        {
            _Summary = summary;
        }

        public string CenterText
        {
            get
            {
                // First read of any text part triggers the one-time calculation.
                if (!_AlreadyCalculatedText)
                    CalculateText();
                return _CenterText;
            }
            set
            {
                if (_CenterText == value)
                    return;
                _CenterText = value;
            }
        }

        public IElement Element
        {
            get { return _Element; }
            set
            {
                if (_Element == value)
                    return;
                _Element = value;
            }
        }

        public int FileIndex
        {
            get { return _FileIndex; }
        }

        public int ImageIndex
        {
            get
            {
                // -1 means not yet known; it stays -1 and is retried while there is no element.
                // Property accessors borrow the icon of their property.
                if (_ImageIndex == -1)
                {
                    if (_Element != null)
                    {
                        IPropertyElement property = _Element.Parent as IPropertyElement;
                        if (property == null)
                            _ImageIndex = _Element.ImageIndex;
                        else
                            _ImageIndex = property.ImageIndex;
                    }
                }
                return _ImageIndex;
            }
        }

        public bool IsNotSplit
        {
            // True when everything sits in CenterText, as for non-reference nodes or a reference
            // whose name range could not be matched to the line; reading it triggers the text
            // calculation.
            get { return ((LeftText == null || LeftText.Length == 0) && (RightText == null || RightText.Length == 0)); }
        }

        public bool IsReference
        {
            get { return _IsReference; }
        }

        public string LanguageID
        {
            get
            {
                if (_LanguageID == null)
                {
                    _LanguageID = CodeRush.Language.GetLanguageID(_Element);
                    // Elements with no detectable language get "*Neutral*", so the cached value is
                    // never empty and is computed only once.
                    if (string.IsNullOrEmpty(_LanguageID))
                        _LanguageID = "*Neutral*";
                }
                return _LanguageID;
            }
        }

        public string LeftText
        {
            get
            {
                if (!_AlreadyCalculatedText)
                    CalculateText();
                return _LeftText;
            }
            set
            {
                if (_LeftText == value)
                    return;
                _LeftText = value;
                // Leading spaces and tabs are removed on every assignment, not only during the
                // calculation.
                if (_LeftText != null)
                    _LeftText = _LeftText.TrimStart(new char[] { ' ', '\t' });
            }
        }

        public int Line
        {
            get
            {
                if (_Line == -1)
                    CalculateLineAndOffset();
                return _Line;
            }
        }

        public NodeType NodeType
        {
            get
            {
                if (_NodeType == NodeType.Unknown)
                {
                    // The checks are not exclusive, so later matches overwrite earlier ones: a
                    // reference whose element is a member becomes Member, and the priority runs
                    // Project, File, Namespace, Type, Member, Reference. If nothing matches, the
                    // value stays Unknown and is checked again on the next read.
                    if (IsReference)
                        _NodeType = NodeType.Reference;
                    if (Element is IMemberElement)
                        _NodeType = NodeType.Member;
                    if (Element is ITypeElement)
                        _NodeType = NodeType.Type;
                    if (Element is INamespaceElement)
                        _NodeType = NodeType.Namespace;
                    if (Element is ISourceFile)
                        _NodeType = NodeType.File;
                    if (Element is IProjectElement)
                        _NodeType = NodeType.Project;
                }
                return _NodeType;
            }
        }

        public int Offset
        {
            get
            {
                if (_Offset == -1)
                    CalculateLineAndOffset();
                return _Offset;
            }
        }

        public string QuickText
        {
            get
            {
                // Gives a label straight from the element without triggering the source-line
                // calculation.
                if (_Element == null)
                    return "{Reference}";
                return _Element.Name;
            }
        }

        public string RightText
        {
            get
            {
                if (!_AlreadyCalculatedText)
                    CalculateText();
                return _RightText;
            }
            set
            {
                if (_RightText == value)
                    return;
                _RightText = value;
            }
        }

        public string Summary
        {
            get { return _Summary; }
        }

        public string Text
        {
            // Concatenating the three parts triggers the text calculation if it has not run yet.
            get { return LeftText + CenterText + RightText; }
        }

        public TokenCollection Tokens
        {
            get
            {
                // Built once from Text and LanguageID; later changes to the text parts don't
                // update the cached tokens.
                if (_Tokens == null)
                    _Tokens = CodeRush.Language.GetTokens(Text, LanguageID);
                return _Tokens;
            }
        }

        private NodeType _NodeType = NodeType.Unknown;
        private IElement _Element;
        private bool _AlreadyCalculatedText;
        private string _LeftText = string.Empty;
        private string _CenterText = string.Empty;
        private string _RightText = string.Empty;
        private bool _IsReference;
        /// <summary>
        /// -1 means the reference count has not been computed yet.
        /// </summary>
        private int _ChildRefCount = -1;
        /// <summary>
        /// -1 marks Line and Offset as not yet computed.
        /// </summary>
        private int _Line = -1;
        private int _Offset = -1;
        private int _ImageIndex = -1;
        private string _Summary;
        private TokenCollection _Tokens;
        private int _FileIndex;
        private string _LanguageID;
        /// <summary>
        /// Held only until the text is first calculated, then set to null.
        /// </summary>
        private LineReaderBase _LineReader;
    }
}

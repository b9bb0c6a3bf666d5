/*
 * Tags a tree-list node that stands for one occurrence of duplicated code and supplies the
 * node-info members that other code reads. The constructor stores the owning cluster tag, source
 * file and item, then computes the caption and a language ID from the file extension. The state
 * image is chosen from that ID. GetEmphasisRanges decides which source ranges to emphasise. The
 * item's own range is used when it has no nodes, an empty list when the range spans a whole
 * member, and otherwise ranges calculated from its nodes over the file's lines. Most interface
 * members return constants or the caption.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using System.Collections.Generic;
using DevExpress.ZenmeRix.TextBuffers;

namespace CR_DuplicateCodeUI {
    public class DuplicateCodeItemTreeListNodeTag : ZenmeRixAbstactTreeListNodeTag, IElementNodeInfo, INodeInfo {
        /// <summary>
        /// Language ID stored when there is no source file.
        /// </summary>
        const string StrNeutral = "*Neutral*";
        /// <summary>
        /// File name shown when the item has no file path.
        /// </summary>
        const string StrUnknown = "Unknown";
        DuplicateCodeClusterTreeListNodeTag _ClusterTag;
        SourceFile _File;
        DuplicateCodeItem _DuplicateCodeItem;
        string _DisplayText;
        string _LanguageID;
        /// <summary>
        /// Created on first request and then returned every time, so all callers share one
        /// dictionary.
        /// </summary>
        Dictionary<string, int> _ChildRefCount;

        public DuplicateCodeItemTreeListNodeTag(DuplicateCodeClusterTreeListNodeTag clusterTag, TreeListNode treeNode, SourceFile file, DuplicateCodeItem duplicateCodeItem)
            : base(treeNode) {
                _ClusterTag = clusterTag;
                _File = file;
                _DuplicateCodeItem = duplicateCodeItem;
                CalcDisplayText();
                CalcLanguageID();
        }

        /// <summary>
        /// With project C:\P\P.csproj and file C:\P\Sub\Foo.cs, the caption becomes "Foo.cs [range]
        /// (in \sub)". For a file directly in the project folder, the "(in ...)" part is left out.
        /// </summary>
        void CalcDisplayText() {
            string filePath = _DuplicateCodeItem.FilePath;
            string fileName = StrUnknown;
            if (!string.IsNullOrEmpty(filePath))
                fileName = Path.GetFileName(filePath);
            string subFolder = GetSubItemFolder(filePath);
            if (string.IsNullOrEmpty(subFolder))
                _DisplayText = string.Format("{0} [{1}]", fileName, _DuplicateCodeItem.Range);
            else
                _DisplayText = string.Format("{0} [{1}] (in {2})", fileName, _DuplicateCodeItem.Range, subFolder);
        }

        /// <summary>
        /// Returns the item's folder relative to the project folder, compared in lower case, or an
        /// empty string when there is no project path or the file lies outside it.
        /// </summary>
        string GetSubItemFolder(string filePath) {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(_DuplicateCodeItem.ProjectPath)) {
                string projectDir = Path.GetDirectoryName(_DuplicateCodeItem.ProjectPath);
                if (!string.IsNullOrEmpty(projectDir))
                    projectDir = projectDir.ToLower();
                string itemDir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(itemDir))
                    itemDir = itemDir.ToLower();
                // The separator checks stop a folder such as c:\proj from matching c:\project2 by
                // prefix alone.
                if (itemDir != null && projectDir != null && itemDir.StartsWith(projectDir)
                    && (itemDir.Length == projectDir.Length
                        || projectDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                        || itemDir[projectDir.Length] == Path.DirectorySeparatorChar
                        || itemDir[projectDir.Length] == Path.AltDirectorySeparatorChar))
                    result = itemDir.Substring(projectDir.Length);
            }
            return result;
        }

        /// <summary>
        /// Runs only while the ID is unset. Without a file it stays neutral; otherwise the
        /// extension is mapped to a parser language and stored as its string form.
        /// </summary>
        void CalcLanguageID() { 
            if(_LanguageID != null)
                return;
            _LanguageID = StrNeutral;
            if(_File == null)
                return;
            ParserLanguageID languageID = ParserLanguage.FromFileExtension(Path.GetExtension(_File.FilePath));
            _LanguageID = ParserLanguage.ToString(languageID);
        }
        /// <summary>
        /// C# and Basic get their own image indices, while an empty, neutral or other language
        /// falls back to the default index.
        /// </summary>
        int GetItemStateImageIndex() {
            if(string.IsNullOrEmpty(_LanguageID))
                return 193;
            ParserLanguageID languageId = ParserLanguage.FromString(_LanguageID);
            switch (languageId) {
                case ParserLanguageID.CSharp: return 279;
                case ParserLanguageID.Basic: return 280;
                default: return  193;
            }
        }

        /// <summary>
        /// Null when there is no file, otherwise the item's cached nearest node.
        /// </summary>
        public IElement GetNearestIElement() {
            if (_File == null)
                return null;
            return _DuplicateCodeItem.CachedNearestNode;
        }
        public LanguageElement GetNearestElement() { 
            return null;
        }

        /// <summary>
        /// True only when the element is a member that is not inside a property and its first range
        /// equals the duplicate range exactly.
        /// </summary>
        bool IsFullMemberRange(SourceRange dupRange, IElement element) {
            if (dupRange.IsEmpty || element == null)
                return false;
            if (!(element is IMemberElement))
                return false;
            if (element.Parent is IPropertyElement)
                return false;
            return dupRange == element.FirstRange.ToSourceRange();
        }

        public IEnumerable<SourceRange> GetEmphasisRanges() {
            List<SourceRange> ranges = new List<SourceRange>();
            if (_DuplicateCodeItem == null || _DuplicateCodeItem.Nodes == null) {
                ranges.Add(_DuplicateCodeItem.Range);
                return ranges;
            }
            SourceRange dupRange = _DuplicateCodeItem.Range;
            // When the duplicate is an entire member, an empty list is returned instead of any
            // range.
            if (IsFullMemberRange(dupRange, _DuplicateCodeItem.CachedNearestNode)) return ranges;
            if (IsFullMemberRange(dupRange, _DuplicateCodeItem.FirstNode)) return ranges;
            DuplicateCodeVectorRangeCalculator calc = new DuplicateCodeVectorRangeCalculator();
            // Lines are read from File through a line helper only when the calculator asks for
            // them.
            GetLinesFunction function = (startLine, endLine) => {
                return LineReaderFactory.CreateLineTextHelper(File).GetLines(startLine, endLine);
            };
            return calc.CalcSpatialRanges(_DuplicateCodeItem.Nodes, function);
        }

        public object GetNodeCacheKey() {
            return _DuplicateCodeItem;
        }

        public string GetSummary(TreeListNode node) {
            return String.Format("[{0}]", this._DuplicateCodeItem.Range);
        }

        public Dictionary<string, int> GetTotalRefCount(TreeListNode node) {
            if (_ChildRefCount != null) return _ChildRefCount;
            _ChildRefCount = new Dictionary<string, int>();
            return _ChildRefCount;
        }

        /// <summary>
        /// Two infos count as the same when their captions match; nothing else is compared.
        /// </summary>
        public bool HasSameInfo(INodeInfo checkInfo) {
            return CenterText == checkInfo.CenterText;
        }

        public NodeType NodeType {
            get {
                return NodeType.Element;
            }
        }

        public string Text {
            get { return CenterText; }
        }

        public string QuickText {
            get { return Text; }
        }

        public string Description {
            get { return ""; }
        }

        public string LeftText {
            get { return String.Empty; }
        }

        public string CenterText {
            get { return DisplayText; }
        }

        public string RightText {
            get { return String.Empty; }
        }

        public Color CenterTextColor {
            get { return Color.Black; }
        }
        public SourceFile File {
            get {
                return _File;
            }
        }

        public bool IsNotSplit {
            get { return true; }
        }

        /// <summary>
        /// Computes the ID on demand if it is still unset, though the constructor normally sets it
        /// already.
        /// </summary>
        public string LanguageID {
            get {
                if (_LanguageID == null)
                    CalcLanguageID();
                return _LanguageID;
            }
        }

        public SourceRange Range {
            get { return _DuplicateCodeItem.Range; }
        }

        /// <summary>
        /// Each access returns a new, empty collection.
        /// </summary>
        public TokenCollection Tokens {
            get {
                return new TokenCollection();
            }
        }

        public Image Icon {
            get { return null; }
        }

        public DuplicateCodeItem DuplicateCodeItem {
            get { return _DuplicateCodeItem; }
        }

        public string ProjectPath {
            get { return _DuplicateCodeItem.ProjectPath; }
        }
        public override string DisplayText {
            get {
                return _DisplayText;
            }
        }

        public override int StateImageIndex {
            get {
                return GetItemStateImageIndex();
            }
        }

        public DuplicateCodeClusterTreeListNodeTag ClusterTag {
            get { return _ClusterTag; }
        }
    }
}

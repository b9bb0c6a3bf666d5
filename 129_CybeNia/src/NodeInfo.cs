/*
 * Describes one change location, a file and a source range, as a node for a tree list, and builds
 * its display data lazily on first use. The range's line is read once through the line reader
 * given at creation, or straight from the file when there is none, and split into left, center and
 * right text around the range. Tokens, the language ID, the nearest language element and the image
 * index are each computed on first access and cached. ChangeEquals and HasSameInfo treat two nodes
 * as the same change when their file paths match ignoring case and their non-empty ranges are
 * equal.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CybeNia {
  public class NodeInfo : INodeInfo {
    /// <summary>
    /// Lines longer than this many characters are replaced by the nearest multi-line element's text
    /// before being split.
    /// </summary>
    const int INT_MaxCharectersCount = 300;
    /// <summary>
    /// -1 means the image index has not been resolved yet; ImageIndex keeps returning -1 while no
    /// nearest element is found.
    /// </summary>
    int _ImageIndex = -1;

    /// <summary>
    /// Used only by the first CalculateText call and then cleared, so later reads come from the
    /// cached text fields.
    /// </summary>
    LineReaderBase _LineReader;
    string _LeftText = System.String.Empty,
        _CenterText = System.String.Empty,
        _RightText = System.String.Empty;
    bool _TextWasCalculated;

    TokenCollection _Tokens;
    string _LanguageID = null;
    /// <summary>
    /// Built once by GetTotalRefCount and returned on every later call.
    /// </summary>
    Dictionary<string, int> _ChildRefCount;

    FileSourceRange _FileRange;
    SourceFile _Proxy;
    LanguageElement _NearestElement;

    ReplacementState _State;


    protected NodeInfo(LineReaderBase lineReader, FileSourceRange location, ReplacementState state) {
      _LineReader = lineReader;
      _FileRange = location;
      _State = state;
    }

    public static NodeInfo Create(LineReaderBase lineReader, FileSourceRange location, ReplacementState state) {
      return new NodeInfo(lineReader, location, state);
    }

    void CalculateLanguageID() {
      if (_LanguageID != null)
        return;
      // The ID comes from the file's extension; a node without a file gets the neutral ID, which
      // is cached like any other.
      if (File != null)
        _LanguageID = CodeRush.Language.GetLanguageID(Path.GetExtension(File.FullName));
      else _LanguageID = "*Neutral*";
    }

    bool IsValidIndex(string line, int index) {
      if (line == null || line.Length == 0)
        return false;
      return index >= 0 && index < line.Length;
    }

    bool IndexesAreValid(string line, int start, int end) {
      if (line == null || line.Length == 0)
        return false;
      // The end index is exclusive, so only end - 1 must fall inside the line; e.g. for a
      // 10-character line, start 4 and end 10 pass, while start 4 and end 11 fail.
      return (IsValidIndex(line, start) && IsValidIndex(line, end - 1));
    }

    string GetCodeLine(SourceFile file, int lineNumber) {
      if (file == null)
        return String.Empty;
      // A fresh reader is built per call; this path runs only when no reader was passed at
      // creation.
      var lineReader = new FileLineReader(file);
      return lineReader.GetLineText(lineNumber);
    }

    /// <summary>
    /// Offsets are adjusted by the element's start, or by the changed line's position inside the
    /// element text when it is a later line, so they stay relative to the new text; e.g. an
    /// element starting at offset 41 (index 40) turns indexes 120..130 into 80..90. The text is
    /// left as it is when the element is missing, empty, single-line or its buffer cannot be
    /// opened.
    /// </summary>
    string DecreaseLineTextIfNeeded(string lineText, ref int startIndex, ref int endIndex) {
      // Lines of 300 characters or fewer are returned with their indexes untouched.
      if (String.IsNullOrEmpty(lineText) || lineText.Length <= INT_MaxCharectersCount) return lineText;
      LanguageElement nearestElement = GetNearestElement();
      if (nearestElement != null && !nearestElement.Range.IsEmpty && nearestElement.Range.LineCount > 1) {
        ITextBuffer buffer = CodeRush.TextBuffers.Open(File.Name);
        if (buffer != null) {
          lineText = buffer.GetText(nearestElement.Range);
          int offset = nearestElement.Range.Start.Offset - 1;
          int linesBefore = Line - nearestElement.Range.Start.Line;
          if (linesBefore > 0) {
            int lineStart = 0;
            // Each pass moves just past the next newline; if the element text has fewer newlines
            // than needed, lineStart turns -1 and the element-start offset is kept instead.
            for (int i = 0; i < linesBefore && lineStart >= 0; i++) {
              lineStart = lineText.IndexOf('\n', lineStart);
              if (lineStart >= 0) lineStart++;
            }
            if (lineStart >= 0) offset = -lineStart;
          }
          startIndex -= offset;
          endIndex -= offset;
        }
      }
      return lineText;
    }

    void CalculateText() {
      // The flag is set first so the calculation runs once even on the early returns; a second run
      // would find the reader gone and take the file branch.
      _TextWasCalculated = true;
      if (_LineReader != null) {
        string lineText = _LineReader.GetLineText(Line);
        _LineReader = null;		//we no longer need it and this is the only place we use it
        SourceRange range = Range;

        // A range spanning several lines cannot be cut from one line, so the whole trimmed line
        // goes to the center and left and right stay empty.
        if (range.LineCount > 1) {
          _CenterText = lineText.Trim();
          return;
        }

        // Range offsets are 1-based; e.g. offsets 5 and 9 give indexes 4 and 8, a 4-character
        // center.
        int startIndex = range.Start.Offset - 1;
        int endIndex = range.End.Offset - 1;
       
        lineText = DecreaseLineTextIfNeeded(lineText, ref startIndex, ref endIndex);

        // Indexes outside the possibly shortened text fall back to the whole trimmed line as
        // center.
        if (!IndexesAreValid(lineText, startIndex, endIndex)) {
          _CenterText = lineText.Trim();
          return;
        }

        _LeftText = lineText.Substring(0, startIndex);
        // Only leading indentation is dropped from the left part, keeping the space that separates
        // it from the center.
        if (_LeftText != null) _LeftText = _LeftText.TrimStart(new char[] { ' ', '\t' });

        _CenterText = lineText.Substring(startIndex, endIndex - startIndex);
        // With nothing on the left, the center's own leading whitespace is trimmed instead.
        if (String.IsNullOrEmpty(_LeftText) && _CenterText != null)
          _CenterText = _CenterText.TrimStart(new char[] { ' ', '\t' });

        _RightText = lineText.Substring(endIndex);
        if (_RightText != null) _RightText = _RightText.TrimEnd(new char[] { ' ', '\t' });
      }
      else {
        // Without a reader the file line is shown whole and untrimmed in the center.
        if (File != null) _CenterText = GetCodeLine(File, Line);
        else _CenterText = string.Empty;
      }
    }


    void CalculateTokens() {
      if (_Tokens != null)
        return;
      // Tokenizes the joined left, center and right text, which triggers the text calculation
      // first.
      _Tokens = CodeRush.Language.GetTokens(Text, LanguageID);
    }

    /// <summary>
    /// Gets reference counts among all child node
    /// </summary>
    /// <param name="node">Node</param>
    /// <returns>Reference count</returns>
    public Dictionary<string, int> GetTotalRefCount(TreeListNode node) {
      // The node argument is not used; the result is always one "change" entry with count 1,
      // cached after the first call.
      if(_ChildRefCount != null) return _ChildRefCount;
      _ChildRefCount = new Dictionary<string, int>();
      _ChildRefCount.Add("change", 1);
      return _ChildRefCount;
    }

    /// <summary>
    /// Gets node additional description
    /// </summary>
    public string GetSummary(TreeListNode node) {
      return String.Empty;
    }

    /// <summary>
    /// Finds nearest element for the element where change was applied to
    /// </summary>
    /// <returns>Nearest element</returns>
    public LanguageElement GetNearestElement() {
      if (File == null || Range.IsEmpty) return null;
      // A null result is not cached, so a failed lookup repeats on each call.
      if(_NearestElement == null) _NearestElement = LanguageElementRestorer.FindElement(File, Range, false);
      return _NearestElement;
    }

    /// <summary>
    /// Checks node infos for info equality
    /// </summary>
    public static bool ChangeEquals(NodeInfo firstInfo, NodeInfo secondInfo) {
      // A missing side, a missing file or an empty range on either node makes the infos unequal,
      // so two empty ranges never match.
      if (firstInfo == null || secondInfo == null) return false;
      SourceFile firstFile = firstInfo.File;
      SourceFile secondFile = secondInfo.File;
      if (firstFile == null || secondFile == null
        || string.Compare(firstFile.FilePath, secondFile.FilePath, true) != 0)
        return false;
      SourceRange firstRange = firstInfo.Range;
      SourceRange secondRange = secondInfo.Range;
      if (firstRange.IsEmpty || secondRange.IsEmpty || firstRange != secondRange)
        return false;
      return true;
    }

    #region IReferenceNodeInfo Members
      /// <summary>
      /// Get embedded node cache key
      /// </summary>
      public object GetNodeCacheKey() {
        // The location passed at creation is the key and stays the same for the node's life.
        return _FileRange;
      }

      /// <summary>
      /// Checks two node infos for a content equality
      /// </summary>
      public bool HasSameInfo(INodeInfo checkInfo) {
        // A checkInfo that is not a NodeInfo becomes null through the cast and compares unequal.
        return NodeInfo.ChangeEquals(this, checkInfo as NodeInfo);
      }

    #endregion

    int Line {
			get {
				var range = Range;
				return range.Start.Line;
			}
		}

    /// <summary>
    /// Gets or sets replacement state
    /// </summary>
    public ReplacementState State {
      get { return _State; }
      set { _State = value; }
    }

    /// <summary>
    /// Gets node change range
    /// </summary>
    public SourceRange Range {
      get {
        return _FileRange.Range;
      }
    }

    /// <summary>
    /// Gets node change file
    /// </summary>
    public SourceFile File {
      get {
        // The proxy is resolved on first access and cached; a null result is looked up again next
        // time.
        if (_Proxy == null)
          _Proxy = SourceModelUtils.GetSourceFileProxy(_FileRange.File);
        return _Proxy;
      }
    }
    public Color CenterTextColor {
			get { return Color.FromArgb(139,247,223); }
		}
		public NodeType NodeType {
			get { return NodeType.NamedIconAndText; }
		}

    #region IReferenceNodeInfo Members

    public string LanguageID {
			get {
				if(_LanguageID == null) CalculateLanguageID();
				return _LanguageID;
			}
		}
		public string Text {
			get { return LeftText + CenterText + RightText; }
		}
		public string QuickText {
			get { return "Change"; }
		}
		public string CenterText {
			get {
				if (!_TextWasCalculated) CalculateText();
				return _CenterText;
			} 
		}
		public string LeftText {
			get {
				if (!_TextWasCalculated) CalculateText();
				return _LeftText;
			}
		}
		public string RightText {
			get {
				if (!_TextWasCalculated) CalculateText();
				return _RightText;
			}
		}
		public string Description {
			get { return string.Empty; }
		}
		public bool IsNotSplit {
			get { 
        // True when the text was not split, e.g. for multi-line ranges or invalid indexes, leaving
        // everything in the center.
        return String.IsNullOrEmpty(LeftText) && String.IsNullOrEmpty(RightText); 
      }
		}
    public TokenCollection Tokens {
			get {
				if (_Tokens == null) CalculateTokens();
				return _Tokens;
			}
		}
		public int ImageIndex {
			get {
				if (_ImageIndex != -1)
					return _ImageIndex;
        LanguageElement nearestElement = GetNearestElement();
        // Without a nearest element the -1 sentinel is returned and not stored, so the lookup is
        // retried later.
        if (nearestElement == null)
          return _ImageIndex;
        // An element inside a property takes the property's image rather than its own.
        IPropertyElement parentProperty = (nearestElement.Parent as IPropertyElement);
        if (parentProperty == null)
          _ImageIndex = nearestElement.GetImageIndex();
        else _ImageIndex = parentProperty.ImageIndex;
        return _ImageIndex;
			}
		}
		public Image Icon {
			get {  
				var imageList = CodeRush.Resources.SourceModelImages;
				// Any index outside the image list, including the unresolved -1, yields no icon.
				if (imageList == null || ImageIndex < 0 || ImageIndex >= imageList.Images.Count)
					return null;
				return imageList.Images[ImageIndex];
			}
		}

    #endregion

    public FileSourceRange FileRange {
      get { return _FileRange; }
    }
  }
}

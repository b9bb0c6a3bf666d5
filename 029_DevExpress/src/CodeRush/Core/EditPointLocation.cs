/*
 * Records where an edit point sits in the parsed code so that the same spot can be found again
 * after the document changes and is reparsed. CreateInstance takes the innermost element at the
 * point. It stores a path from the topmost ancestor below the source file down to that element:
 * each element's signature, its position among its siblings, and whether it sits in the
 * detail-node list. It also stores the element's text and the caret's offset in it. GetSourcePoint
 * later walks that path in the current tree, requiring each signature to match, and maps the saved
 * offset into the found element's text. When only whitespace changed (and, for HTML attributes,
 * double quotes and letter case), a "clear" text with those characters removed carries the offset
 * across.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;

namespace DevExpress.CodeRush.Core
{
  /// <summary>
  /// Instances come only from CreateInstance; the three path arrays are parallel, with index 0
  /// being the outermost ancestor.
  /// </summary>
  internal class EditPointLocation
  {
    #region Private static members
    /// <summary>
    /// Returns the innermost element of the document's parsed file that contains the point, or null
    /// when the document or its parse tree is missing.
    /// </summary>
    private static LanguageElement GetNearestElement(EditPoint point)
    {
      TextDocument document = point.TextDocument;
      if (document == null || document.FileNode == null)
        return null;

      return document.FileNode.GetChildAt(point.ToSourcePoint());
    }
    #endregion

    #region Private members
    /// <summary>
    /// Parallel to _NodeIndexes and _IsDetailNodeList and ordered outermost first; FindElement
    /// refuses to search if the three lengths differ.
    /// </summary>
    private string[] _Signatures;
    /// <summary>
    /// Sibling positions; under an XML parent, empty XML text siblings that come before the element
    /// are not counted.
    /// </summary>
    private int[] _NodeIndexes;
    private bool[] _IsDetailNodeList;
    /// <summary>
    /// The element's full text at capture time; an exact match later lets the raw offset
    /// _IndexInElementText be reused directly.
    /// </summary>
    private string _ElementText;
    private int _IndexInElementText;
    /// <summary>
    /// The element text with skipped characters removed, plus the caret's index in it; used when
    /// the raw text no longer matches.
    /// </summary>
    private string _ClearText;
    private int _ClearTextIndex;
    private bool _IgnoreCase;
    private bool _IgnoreEmptyXMLText;
    private bool _SkipDoubleQuotes;
    /// <summary>
    /// Whether the character just left or right of the caret is a skipped one; these decide which
    /// way CorrectIndex pulls the restored index.
    /// </summary>
    private bool _SkipLeftChars;
    private bool _SkipRightChars;
    #endregion

    #region Private methods
    /// <summary>
    /// -1 marks an offset as not captured, which makes both restore paths return an empty point.
    /// </summary>
    private EditPointLocation()
    {
      _ClearTextIndex = -1;
      _IndexInElementText = -1;
    }

    /// <summary>
    /// The flags must be set before the other calls: GetClearElementIndex reads
    /// _IgnoreEmptyXMLText, and ClearText reads _SkipDoubleQuotes and _IgnoreCase.
    /// </summary>
    private void Initialize(LanguageElement element, EditPoint point)
    {
      _SkipDoubleQuotes = element is HtmlAttribute;
      _IgnoreCase = element is HtmlAttribute;
      _IgnoreEmptyXMLText = true;
      _Signatures = GetParentSignatures(element, out _IsDetailNodeList, out _NodeIndexes);
      DefineTextIndexes(element, point);
    }

    private string[] GetParentSignatures(LanguageElement element, out bool[] isDetailNodeList, out int[] indexes)
    {
      ArrayList detailNodeList = new ArrayList();
      ArrayList indexList = new ArrayList();
      ArrayList signatureList = new ArrayList();

      LanguageElement currentElement = element;
      // Walks up the parent chain and inserts at the front so the arrays end up outermost first;
      // the SourceFile itself is not recorded, because FindElement starts from the file node.
      while (true)
      {
        if (currentElement == null || currentElement is SourceFile)
          break;
        string signature = GetSignature(currentElement);
        signatureList.Insert(0, signature);
        detailNodeList.Insert(0, currentElement.IsDetailNode);
        indexList.Insert(0, GetClearElementIndex(currentElement));

        currentElement = currentElement.Parent;
      }
      isDetailNodeList = (bool[])detailNodeList.ToArray(typeof(bool));
      indexes = (int[])indexList.ToArray(typeof(int));

      return (string[])signatureList.ToArray(typeof(string));
    }

    private bool IsEmptyDocText(LanguageElement element)
    {
      XmlText xmlText = element as XmlText;
      if (xmlText == null)
        return false;

      string text = xmlText.Text.Trim();
      return (CodeRush.StrUtil.IsNullOrEmpty(text));
    }

    /// <summary>
    /// Position among siblings when empty XML text nodes are ignored. Example: for siblings [empty
    /// text, A, empty text, B], B has Index 3 and two empty texts precede it, so 1 is stored, which
    /// matches the count in FindElementByClearIndex.
    /// </summary>
    private int GetClearElementIndex(LanguageElement element)
    {
      if (!_IgnoreEmptyXMLText)
        return element.Index;
      LanguageElement parent = element.Parent;
      if (!(parent is XmlNode))
        return element.Index;

      int index = 0;
      NodeList siblings = element.IsDetailNode ? parent.DetailNodes : parent.Nodes;
      int cnt = siblings.Count;
      for (int i = 0; i < cnt; i++)
      {
        LanguageElement node = siblings[i] as LanguageElement;
        if (node == element)
          break;
        if (IsEmptyDocText(node))
          index++;
      }

      return element.Index - index;
    }

    /// <summary>
    /// Always captures the element text and clear text, but captures the offsets only when the
    /// point lies inside the element's range; otherwise they stay -1.
    /// </summary>
    private void DefineTextIndexes(LanguageElement element, EditPoint point)
    {
      TextDocument document = point.TextDocument;
      _ElementText = document.GetText(element.Range);
      _ClearText = ClearText(_ElementText);

      SourcePoint sourcePoint = point.ToSourcePoint();
      if (document == null || sourcePoint < element.Range.Start || sourcePoint > element.Range.End)
        return;

      SourceRange range = new SourceRange(element.Range.Start, sourcePoint);
      string text = document.GetText(range);
      if (text == null)
        return;
      // Offset of the caret from the element start, in raw characters.
      _IndexInElementText = text.Length;
      string charLeft = point.GetTextLeft(1);
      string charRight = point.GetTextRight(1);
      _SkipLeftChars = !string.IsNullOrEmpty(charLeft) && SkipCharacter(charLeft[0]);
      _SkipRightChars = !string.IsNullOrEmpty(charRight) && SkipCharacter(charRight[0]);

      // The length of the cleared prefix is the caret's index in _ClearText. Example: element text
      // "a  b" with the caret before b gives the prefix "a  ", the clear prefix "a", and index 1.
      text = ClearText(text);
      _ClearTextIndex = text.Length;
    }

    /// <summary>
    /// Skipped characters are whitespace, plus double quotes for HTML attributes.
    /// </summary>
    private bool SkipCharacter(char ch)
    {
      return (char.IsWhiteSpace(ch) || (_SkipDoubleQuotes && ch == '"'));
    }

    /// <summary>
    /// Drops every skipped character and lowercases when case is ignored; null or empty input is
    /// returned unchanged.
    /// </summary>
    private string ClearText(string text)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(text))
        return text;
      StringBuilder builder = new StringBuilder();
      string result = string.Empty;
      int cnt = text.Length;
      for (int i = 0; i < cnt; i++)
      {
        char ch = text[i];
        if (SkipCharacter(ch))
          continue;
        builder.Append(ch);
      }
      result = builder.ToString();

      if (_IgnoreCase)
        result = result.ToLower();

      return result;
    }

    /// <summary>
    /// Moves an index found by GetIndex to the side of the skipped run where the caret originally
    /// sat. Skipped characters on both sides make the spot ambiguous, so -1 is returned; none on
    /// either side keeps the index.
    /// </summary>
    private int CorrectIndex(string text, int index, bool skipLeftChar, bool skipRightChar)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(text) || index < 0)
        return index;

      if (skipLeftChar && skipRightChar)
        return -1;
      if (!skipLeftChar && !skipRightChar)
        return index;

      bool res = false;
      int newIndex = index;
      // The caret had a skipped character on its left, so it belongs right before the next kept
      // character; the forward scan stops at the first kept one.
      if (skipLeftChar)
      {
        if (index == text.Length)
          return index;
        if (index > text.Length)
          return -1;
        for (int i = index; i < text.Length; i++)
          if (!SkipCharacter(text[i]))
          {
            res = true;
            break;
          }
          else
            newIndex++;
      }
      else
      {
        // The caret had a skipped character on its right, so step back over skipped characters to
        // just after the previous kept one. Example: for text "a  b", GetIndex gives 3, the loop
        // passes both spaces, and 1 is returned, just after a.
        if ((index - 1) < 0)
          return -1;
        for (int i = index; i >= 1; i--)
          if (!SkipCharacter(text[i - 1]))
          {
            res = true;
            break;
          }
          else
            newIndex--;
      }
        
      // If no kept character is found in the scanned direction, the side cannot be matched, so -1
      // is returned.
      return (res) ? newIndex : -1;
    }

    /// <summary>
    /// Fast path: when the element's text is unchanged, the raw offset is turned into a point
    /// within the text and then placed relative to the element's start.
    /// </summary>
    private SourcePoint GetPointFromElementText(SourcePoint restorePoint, string text)
    {
      if (restorePoint.IsEmpty || text != _ElementText)
        return SourcePoint.Empty;

      if (_IndexInElementText < 0)
        return SourcePoint.Empty;

      SourcePoint result = CodeRush.StrUtil.ToSourcePoint(text, _IndexInElementText);
      if (result.IsEmpty)
        return SourcePoint.Empty;

      return result.RestoreToDocument(restorePoint);
    }

    /// <summary>
    /// Maps a clear index back to a raw index: the position of the kept character whose clear index
    /// equals clearIndex. Example: "a  b" with clearIndex 1 gives 3. When clearIndex equals the
    /// clear length, the text length (the end) is returned; otherwise -1.
    /// </summary>
    private int GetIndex(string text, int clearIndex)
    {
      int index = 0;
      int cnt = 0;
      int result = -1;
      for (int i = 0; i < text.Length; i++)
      {
        cnt++;
        char ch = text[i];
        if (SkipCharacter(ch))
          continue;
        if (index >= clearIndex)
        {
          result = i;
          break;
        }
        index++;
      }

      string clearText = ClearText(text);
      if (result < 0 && clearText != null && index == clearText.Length)
        result = cnt;
      return result;
    }

    /// <summary>
    /// Tries the unchanged-text path first, then the clear-text path, which needs an exact
    /// clear-text match and a caret that is not ambiguous.
    /// </summary>
    private SourcePoint GetPointFromIndex(TextDocument document, SourceRange range)
    {
      if (document == null || range.IsEmpty)
        return SourcePoint.Empty;

      string text = document.GetText(range);
      SourcePoint point = GetPointFromElementText(range.Start, text);
      if (!point.IsEmpty)
        return point;

      string clearText = ClearText(text);

      if (_ClearText != clearText)
        return SourcePoint.Empty;

      if (_ClearTextIndex < 0)
        return SourcePoint.Empty;

      if (_SkipLeftChars && _SkipRightChars)
        return SourcePoint.Empty;

      int index = GetIndex(text, _ClearTextIndex);
      index = CorrectIndex(text, index, _SkipLeftChars, _SkipRightChars);
      if (index < 0)
        return SourcePoint.Empty;

      point = CodeRush.StrUtil.ToSourcePoint(text, index);
      if (point.IsEmpty)
        return SourcePoint.Empty;

      return point.RestoreToDocument(range.Start);
    }

    /// <summary>
    /// Returns the element at the given position while not counting empty XML text nodes; this is
    /// the inverse of GetClearElementIndex.
    /// </summary>
    private LanguageElement FindElementByClearIndex(NodeList nodes, int index)
    {
      if (index < 0)
        return null;
      int curIndex = -1;
      int cnt = nodes.Count;
      for (int i = 0; i < cnt; i++)
      {
        LanguageElement element = nodes[i] as LanguageElement;
        if (IsEmptyDocText(element))
          continue;
        curIndex++;
        if (curIndex >= index)
          return element;
      }
      return null;
    }

    /// <summary>
    /// Statements and attribute sections with no signature get fixed placeholders so they can still
    /// be matched; any other empty signature makes FindElementInContext fail the lookup.
    /// </summary>
    private string GetSignature(LanguageElement element)
    {
      if (element == null)
        return string.Empty;
      string result = SignatureBuilder.GetSignature(element);
      if (string.IsNullOrEmpty(result))
      {
        if (element is Statement)
          result = "<<statement>>";
        else if (element is AttributeSection)
          result = "<<attributesection>>";
      }

      return result;
    }

    /// <summary>
    /// The stored index must lead to an element whose signature matches, compared without case for
    /// HTML attributes; otherwise the path no longer fits and null is returned.
    /// </summary>
    private LanguageElement FindElementInNodes(NodeList nodes, bool contextIsXml, int index, string signature)
    {
      if (nodes == null || index < 0 || index > nodes.Count - 1)
        return null;
      LanguageElement childElement = null;
      if (!_IgnoreEmptyXMLText || !contextIsXml)
        childElement = nodes[index] as LanguageElement;
      else
        childElement = FindElementByClearIndex(nodes, index);

      if (childElement == null)
        return null;
      string childSignature = GetSignature(childElement);
      if (string.Compare(childSignature, signature, _IgnoreCase) == 0)
        return childElement;

      return null;
    }

    private LanguageElement FindElementInContext(LanguageElement context, bool isDetailNode, int index, string signature)
    {
      LanguageElement result = null;

      if (context == null || CodeRush.StrUtil.IsNullOrEmpty(signature))
        return result;

      NodeList contextNodeList = context.DetailNodes;
      if (!isDetailNode)
        contextNodeList = context.Nodes;
      bool contextIsXml = context is XmlNode;

      return FindElementInNodes(contextNodeList, contextIsXml, index, signature);
    }

    /// <summary>
    /// Replays the recorded path from the file node, one level per step; any step without a match
    /// aborts with null.
    /// </summary>
    private LanguageElement FindElement(TextDocument document)
    {
      if (_Signatures == null)
        return null;

      if (_NodeIndexes == null)
        return null;

      int signatureLength = _Signatures.Length;
      int nodeIndexesLength = _NodeIndexes.Length;
      int detailNodesLength = _IsDetailNodeList.Length;

      if (signatureLength != nodeIndexesLength || signatureLength != detailNodesLength)
        return null;

      LanguageElement fileNode = document.FileNode;
      if (fileNode == null)
        return null;

      LanguageElement element = fileNode;
      LanguageElement childElement = null;
      for (int i = 0; i < signatureLength; i++)
      {
        childElement = FindElementInContext(element, _IsDetailNodeList[i], _NodeIndexes[i], _Signatures[i]);
        if (childElement == null)
          return null;
        element = childElement;
      }

      return childElement;
    }
    #endregion

    #region Public static methods
    [Obsolete("Use CreateInstance instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static EditPointLocation CreateInstace(EditPoint point)
    {
      return CreateInstance(point);
    }

    /// <summary>
    /// Returns null when there is no point or no parsed element at it.
    /// </summary>
    public static EditPointLocation CreateInstance(EditPoint point)
    {
      if (point == null)
        return null;
      LanguageElement element = GetNearestElement(point);
      if (element == null)
        return null;
      EditPointLocation result = new EditPointLocation();
      result.Initialize(element, point);

      return result;
    }
    #endregion

    #region Public members
    /// <summary>
    /// Returns SourcePoint.Empty when either the path or the caret offset cannot be matched in the
    /// document.
    /// </summary>
    public SourcePoint GetSourcePoint(TextDocument document)
    {
      LanguageElement element = FindElement(document);
      if (element == null)
        return SourcePoint.Empty;

      return GetPointFromIndex(document, element.Range);
    }
    #endregion
  }
}

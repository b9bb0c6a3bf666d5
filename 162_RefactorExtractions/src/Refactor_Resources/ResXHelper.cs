/*
 * Edits .resx XML documents and the editor buffers that hold them, and helps set up linked
 * identifiers after a string is moved into resources. A new string entry is appended to the
 * in-memory XmlDocument and the whole document is serialized again. That text replaces the entire
 * editor buffer of the resource file, after an undo unit is pushed and before the document is
 * unlocked with save-if-dirty. Resource names come from an element name or text: characters are
 * filtered, then a number is appended until no existing data name matches. Linked-identifier
 * ranges travel in FileSourceRange.Data as SourceRange arrays built by GetFileSourceRange and read
 * by SetupLinkedIdentifiers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

using EnvDTE;

using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.Refactor;
using DevExpress.ZenmeRix.Win32;
using DevExpress.Refactor.Diagnostics;
using XmlNode = System.Xml.XmlNode;
using XmlNodeType = System.Xml.XmlNodeType;
using XmlAttribute = System.Xml.XmlAttribute;


namespace Refactor_Resources {
  public sealed class ResXHelper {
    /// <summary>
    /// Element and attribute names of the resx format, used to find the root element and to read
    /// and write data entries.
    /// </summary>
    const string STR_Root = "root";
    const string STR_Data = "data";
    const string STR_Name = "name";
    const string STR_Value = "value";
    const string STR_Comment = "comment";
    const string STR_Preserve = "preserve";
    const string STR_Xmlspace = "xml:space";

    /// <summary>
    /// The private constructor keeps the helper static-only; every member is called on the type.
    /// </summary>
    private ResXHelper() {
    }

    /// <summary>
    /// Changes resDoc in place by appending a data element under its top-level root child, then
    /// returns the whole document as indented XML text. Returns an empty string when the document,
    /// name or value is missing or no root child exists, and callers treat that as failure. The
    /// name is used as given, so uniqueness must be ensured first, for example with
    /// ProcessResourceName.
    /// </summary>
    public static string AddStringResourceToXml(XmlDocument resDoc, string resName, string resValue, string resDescription) {
      if (resDoc == null || CodeRush.StrUtil.IsNullOrEmpty(resName) || CodeRush.StrUtil.IsNullOrEmpty(resValue)) return string.Empty;
      XmlNode root = FindXMLChildByName(resDoc, STR_Root);
      if (root == null) return string.Empty;

      XmlNode resData = resDoc.CreateNode(XmlNodeType.Element, STR_Data, "");
      XmlAttribute nodeAttr_name = resDoc.CreateNode(XmlNodeType.Attribute, STR_Name, "") as XmlAttribute;
      // xml:space="preserve" keeps leading and trailing whitespace of the value when the resx is
      // read back.
      XmlAttribute nodeAttr_space = resDoc.CreateNode(XmlNodeType.Attribute, STR_Xmlspace, "") as XmlAttribute;
      nodeAttr_name.Value = resName;
      nodeAttr_space.Value = STR_Preserve;
      resData.Attributes.Append(nodeAttr_name);
      resData.Attributes.Append(nodeAttr_space);
      root.AppendChild(resData);
      XmlNode resDataValue = resDoc.CreateNode(XmlNodeType.Element, STR_Value, "");
      resDataValue.InnerText = resValue;
      XmlNode resDataComment = null;
      if (!CodeRush.StrUtil.IsNullOrEmpty(resDescription)) {
        resDataComment = resDoc.CreateNode(XmlNodeType.Element, STR_Comment, "");
        resDataComment.InnerText = resDescription;
      }
      // The value is appended before the comment, giving the usual resx order; an empty or null
      // description produces no comment element.
      resData.AppendChild(resDataValue);
      if (resDataComment != null)
        resData.AppendChild(resDataComment);
      // The entire document is serialized, not just the new entry, because the result replaces the
      // whole resource buffer in ApplyChangesToResFile.
      StringBuilder sb = new StringBuilder();
      using (StringWriter sw = new StringWriter(sb)) {
        using (XmlTextWriter xtw = new XmlTextWriter(sw)) {
          xtw.Formatting = Formatting.Indented;
          resDoc.WriteTo(xtw);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Returns null on any missing argument or when the XML edit fails, and otherwise returns the
    /// ranges changed in the resource file. resDoc stays modified even if the later buffer step
    /// returns null.
    /// </summary>
    public static FileSourceRangeCollection AddStringResource(ProjectItem resProjectItem, SourceFile resFile, XmlDocument resDoc, string resName, string resValue, string resDescription) {
      if (resProjectItem == null || resFile == null || resDoc == null || CodeRush.StrUtil.IsNullOrEmpty(resName) || CodeRush.StrUtil.IsNullOrEmpty(resValue)) return null;

      string newText = AddStringResourceToXml(resDoc, resName, resValue, resDescription);
      if (CodeRush.StrUtil.IsNullOrEmpty(newText)) return null;

      return ApplyChangesToResFile(resProjectItem, resFile, newText);

    }
    static FileSourceRangeCollection ApplyChangesToResFile(ProjectItem resProjectItem, SourceFile resFile, string newText) {
      ITextBuffer textBuffer = CodeRush.TextBuffers.Open(resFile.Name);
      if (textBuffer == null) return null;

      // Pushes a ResourceFileEditUndoUnit onto the undo stack before the edit is applied; when
      // executed, that unit runs the project item's custom tool.
      ResourceFileEditUndoUnit undoUnit = new ResourceFileEditUndoUnit(resProjectItem, resFile.Name);
      CodeRush.UndoStack.Add(undoUnit);

      // The replaced range is the buffer's full range, so the new text overwrites the whole file
      // content.
      DevExpress.CodeRush.StructuralParser.SourceRange rangeToReplace = textBuffer.Range;
      DevExpress.CodeRush.Core.Replacement.FileChangeCollection fcc = new DevExpress.CodeRush.Core.Replacement.FileChangeCollection();
      fcc.Add(new DevExpress.CodeRush.Core.Replacement.FileChange(resFile.Name, rangeToReplace, newText));
      FileSourceRangeCollection ranges = CodeRush.File.ApplyChanges(fcc);

      DevExpress.ZenmeRix.TextBuffers.IDocumentInfo docInfo = textBuffer.GetDocumentInfo();
      // Unlocking with RDT_Unlock_SaveIfDirty saves the edited document. A failing HRESULT is only
      // logged, and the applied ranges are still returned.
      int errorCode = DevExpress.CodeRush.Interop.Services.VsRunningDocumentTable.UnlockDocument(
        _VSRDTFLAGS.RDT_Unlock_SaveIfDirty,
        docInfo.DocCookie);

      if (HResult.Failed(errorCode)) {
        DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} return from " +
          "IVsRunningDocumentTable.UnlockDocument().",
          errorCode);
      }
      return ranges;
    }
    /// <summary>
    /// Searches only the direct children of node. A null name returns null here, and an empty name
    /// returns null in the list overload.
    /// </summary>
    public static XmlNode FindXMLChildByName(XmlNode node, string name) {
      if (node == null || name == null) return null;
      return FindXMLChildByName(node.ChildNodes, name);
    }
    /// <summary>
    /// Returns the first node in scope whose qualified Name equals name exactly, case-sensitive,
    /// without descending into grandchildren.
    /// </summary>
    public static XmlNode FindXMLChildByName(XmlNodeList scope, string name) {
      if (scope == null || String.IsNullOrEmpty(name)) return null;
      for (int i = 0; i < scope.Count; i++) {
        XmlNode child = scope[i];
        if (child.Name == name) return child;
      }
      return null;
    }

    /// <summary>
    /// Returns the first node in scope named nodeName whose attrName attribute has exactly
    /// attrValue; for example (data, name, "Title") finds &lt;data name="Title"&gt;. All four
    /// arguments must be non-empty.
    /// </summary>
    public static XmlNode FindXMLChilde(XmlNodeList scope, string nodeName, string attrName, string attrValue) {
      if (scope == null || String.IsNullOrEmpty(nodeName) || String.IsNullOrEmpty(attrName) || String.IsNullOrEmpty(attrValue))
        return null;

      for (int i = 0; i < scope.Count; i++) {
        XmlNode child = scope[i];
        if (child.Name == nodeName) {
          XmlAttribute attribute = FindXMLAttrByName(child.Attributes, attrName);
          if (attribute != null && attribute.Value == attrValue) return child;
        }
      }
      return null;
    }
    /// <summary>
    /// Linear search by qualified attribute name in which the first match wins.
    /// </summary>
    public static XmlAttribute FindXMLAttrByName(XmlAttributeCollection scope, string attrName) {
      if (scope == null || String.IsNullOrEmpty(attrName)) return null;

      for (int i = 0; i < scope.Count; i++) {
        XmlAttribute attr = scope[i];
        if (attr.Name == attrName) return attr;
      }
      return null;
    }

    /// <summary>
    /// Returns null for an empty path. IO and XML parse exceptions from opening or loading
    /// propagate, and the using block closes the stream either way. XmlResolver is null, so
    /// external resources referenced by the file are not resolved.
    /// </summary>
    public static XmlDocument LoadResourceXmlDocument(string filePath) {
      if (String.IsNullOrEmpty(filePath)) return null;
      using (FileStream fs = File.OpenRead(filePath)) {
        XmlDocument resDoc = new XmlDocument();
        resDoc.XmlResolver = null;
        resDoc.Load(fs);
        return resDoc;
      }
    }

    /// <summary>
    /// Uses the element's Name, or "ResourceEntry" when it has none, then filters it and makes it
    /// unique within resDoc through ProcessResourceName. A null element gives an empty string.
    /// </summary>
    public static string GetResourceName(XmlDocument resDoc, LanguageElement active) {
      if (active == null) return string.Empty;
      string resourceName = active.Name;
      if (CodeRush.StrUtil.IsNullOrEmpty(resourceName))
        resourceName = "ResourceEntry";

      return ProcessResourceName(resDoc, resourceName);
    }
    /// <summary>
    /// Walks depth-first through all descendants of node and adds the name attribute value of every
    /// data element at any depth. Data elements without a name are skipped, and duplicate names are
    /// kept.
    /// </summary>
    public static void GetResourceNames(ArrayList list, XmlNode node) {
      if (list == null || node == null) return;
      for (int i = 0; i < node.ChildNodes.Count; i++) {
        XmlNode childNode = node.ChildNodes[i];
        if (childNode.Name == STR_Data) {
          XmlAttribute nameAttribute = childNode.Attributes[STR_Name];
          if (nameAttribute != null)
            list.Add(nameAttribute.Value);
        }
        GetResourceNames(list, childNode);
      }
    }

    /// <summary>
    /// Returns baseName if no list entry's ToString equals it, and otherwise tries baseName1,
    /// baseName2 and so on in order. With {"Title", "Title1"} it rejects Title, then Title1, and
    /// returns Title2. Comparison is exact, and the list is scanned again for each candidate.
    /// </summary>
    public static string GetUniqueName(string baseName, IList list) {
      int number = 0;
      string nodeName = baseName;
      while (true) {
        bool UnigueNameFound = false;
        for (int i = 0; i < list.Count; i++) {
          if (list[i].ToString() == nodeName) {
            UnigueNameFound = true;
            break;
          }
        }
        if (UnigueNameFound) number++;
        else return nodeName;
        nodeName = baseName + number.ToString();
      }
    }

    /// <summary>
    /// A null name gives an empty string and a null document returns the name unchanged; otherwise
    /// names from all data elements in resDoc are avoided.
    /// </summary>
    public static string GetUniqueResName(XmlDocument resDoc, string name) {
      if (name == null) return string.Empty;
      if (resDoc == null) return name;
      ArrayList resourceNames = new ArrayList();
      GetResourceNames(resourceNames, resDoc);
      return GetUniqueName(name, resourceNames);
    }
    /// <summary>
    /// Builds an identifier by keeping characters the current language accepts, using the leading
    /// rule until something is kept and the trailing rule after that. The first kept character
    /// after a dropped one is upper-cased, and a digit right after a dropped '{' gets an X prefix.
    /// If letters and digits are accepted and spaces and braces are not, "Total {0} items" becomes
    /// TotalX0Items.
    /// </summary>
    public static string ProcessResourceName(XmlDocument resDoc, string name) {
      string resourceName = string.Empty;
      bool capFirst = false;
      bool processNumber = false;
      for (int i = 0; i <= name.Length - 1; i++) {
        char ch = name[i];
        bool charIsOk = (resourceName.Length == 0) ?
          CodeRush.Language.IsLeadingIdentifierChar(ch) : CodeRush.Language.IsTrailingIdentifierChar(ch);
        if (charIsOk) {
          if (capFirst) ch = Char.ToUpper(ch);
          if (processNumber && Char.IsDigit(ch)) resourceName += "X";
          resourceName += ch.ToString();
          capFirst = false;
          processNumber = false;

        } else {
          // A digit that is itself rejected right after '{', such as a leading digit when nothing
          // is kept yet, is still kept with an X prefix, so "{0} files" yields X0Files under the
          // same assumptions.
          if (processNumber && Char.IsDigit(ch)) resourceName += "X" + ch.ToString();
          capFirst = true;
          if (ch == '{') processNumber = true;
        }
      }
      // Truncation to MaxIdentifierLength happens before GetUniqueResName, which may append digits
      // afterwards; an empty result falls back to ResourceEntry.
      if (resourceName.Length > TextUtilities.MaxIdentifierLength)
        resourceName = resourceName.Substring(0, TextUtilities.MaxIdentifierLength);
      if (String.IsNullOrEmpty(resourceName))
        resourceName = "ResourceEntry";
      return GetUniqueResName(resDoc, resourceName);

    }
    /// <summary>
    /// Selects the linked identifier containing the caret on the caret's line, or the first one on
    /// that line if none contains it. Nothing is selected when the search returns null or an empty
    /// array.
    /// </summary>
    public static void SelectActiveLinkedIdentifier() {
      DevExpress.CodeRush.Core.TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
      SourcePoint ptCaret = CodeRush.Caret.SourcePoint;
      SourceRange lineRange = textDoc.GetLineRange(ptCaret.Line);
      ILinkedIdentifier[] linkedItemsOnLine = CodeRush.LinkedIdentifiers.Find(textDoc, lineRange);
      if (linkedItemsOnLine == null)
        return;
      foreach (ILinkedIdentifier linkedItem in linkedItemsOnLine) {
        if (linkedItem.Range.Contains(ptCaret)) {
          textDoc.ActiveView.Selection.Set(linkedItem.Range.End, linkedItem.Range.Start);
          return;
        }
      }
      if (linkedItemsOnLine.Length > 0) {
        ILinkedIdentifier linkedItem = linkedItemsOnLine[0];
        textDoc.ActiveView.Selection.Set(linkedItem.Range.End, linkedItem.Range.Start);
      }
    }

    /// <summary>
    /// Expects each range's Data to be a SourceRange array, as set by GetFileSourceRange, and skips
    /// ranges without it. Uses the file's buffer if it is already open, otherwise opens it, and
    /// registers each range with its current text as a multi-link.
    /// </summary>
    public static void SetupLinkedIdentifiers(FileSourceRangeCollection ranges) {
      if (ranges == null) return;
      foreach (FileSourceRange range in ranges) {
        string fileName = range.File.Name;
        ITextBuffer buffer = CodeRush.TextBuffers[fileName];
        if (buffer == null) buffer = CodeRush.TextBuffers.Open(fileName);
        if (buffer != null) {
          SourceRange[] linkedRanges = range.Data as SourceRange[];
          if (linkedRanges != null) {
            foreach (SourceRange srange in linkedRanges) {
              string text = buffer.GetText(srange);
              CodeRush.LinkedIdentifiers.AddMultiLink(buffer, srange, text);
            }
          }
        }
      }
    }

    /// <summary>
    /// Takes the element's first name range and first file. With removeQuotes the range is narrowed
    /// by one character at each end, so a string literal spanning offsets 10 to 17 becomes 11 to 16
    /// and leaves out the quotes. The range is also stored in Data as a one-element array for
    /// SetupLinkedIdentifiers.
    /// </summary>
    public static FileSourceRange GetFileSourceRange(IElement element, bool removeQuotes) {
      if (element == null) return null;
      DevExpress.CodeRush.StructuralParser.SourceRange sourceRange = (DevExpress.CodeRush.StructuralParser.SourceRange)element.NameRanges[0];
      if (removeQuotes) {
        sourceRange.Start.Offset++;
        sourceRange.End.Offset--;
      }
      FileSourceRange range = new FileSourceRange((SourceFile)element.Files[0], sourceRange);
      range.Data = new SourceRange[] { sourceRange };
      return range;
    }

    public static FileSourceRange GetFileSourceRange(IElement element) {

      return GetFileSourceRange(element, false);


    }
    /// <summary>
    /// Depth-first pre-order search that returns the first primitive expression, the element itself
    /// included, whose Value as a string equals name.
    /// </summary>
    public static IElement GetResNameExpression(IElement element, string name) {
      if (element == null) return null;
      IPrimitiveExpression primitive = element as IPrimitiveExpression;
      if (primitive != null && primitive.Value.ToString() == name)
        return element;

      if (element.Children.Count == 0) return null;

      IElement foundElement = null;
      foreach (object child in element.Children) {
        IElement childElement = (IElement)child;
        foundElement = GetResNameExpression(childElement, name);
        if (foundElement != null) return foundElement;
      }

      return null;
    }

    /// <summary>
    /// Resolves element to its first declaration and returns it only if that declaration is a
    /// property; otherwise it returns null.
    /// </summary>
    public static IPropertyElement GetResProperty(LanguageElement element) {
      SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
      return resolver.FindFirstElementDeclaration(element) as IPropertyElement;

    }
  }
}

/*
 * Extracts an inline style attribute on an ASP or HTML element into a named style definition, and
 * links the new name where it is used to the place where it is defined. Derived plug-ins fill in
 * four virtual hooks. Their defaults return null or an empty range, which makes Apply and
 * PreparePreview stop early. Apply finds the style attribute near the caret, finds a head element
 * (or the html element, if there is no head), which may be in another file, and inserts the style
 * definition there. It then replaces the attribute, or only the selected part of it, reformats,
 * and links the two names so they can be edited together. Options are loaded on first use and
 * reloaded when their options page changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core.ASP;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace Refactor_ExtractStyle
{
  public class ExtractStyleBasePlugIn : StandardPlugIn
  {
    /// <summary>
    /// Cache behind Options; it stays null until the first read or the first call to LoadOptions.
    /// </summary>
    protected StyleScopesOptions _Options;
    protected StyleScopesOptions Options
    {
      get
      {
        if (_Options == null)
          LoadOptions();
        return _Options;
      }
    }

    //temporary methods...will be overriden by derived class
    protected virtual AttributeDefinition CreateAttributeDefinition(string Value)
    {
      return null;
    }
    /// <summary>
    /// Writes the new attribute text where the old attribute began. For a partial selection a
    /// trailing space is added so the new text stays apart from the style text that remains after
    /// it.
    /// </summary>
    protected virtual void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection)
    {
      if (doc == null ||
          attribute == null ||
          attributeDef == null ||
          NewAttributeSourcePoint == SourcePoint.Empty)
        return;
      doc.InsertText(NewAttributeSourcePoint, attributeDef.AttributeString + (isPartialSelection ? " " : String.Empty));
    }
    protected virtual SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint)
    {
      return SourceRange.Empty;
    }
    protected virtual StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection)
    {
      return null;
    }
    //end temporary methods

    protected bool IsValidStyleAttributeSelection(HtmlAttribute attribute, TextViewSelection selection)
    {
      // A caret with no selected text passes. A selection that covers the whole attribute or the
      // whole value passes. A selection that reaches outside the value range fails. Any other
      // selection inside the value is left to AspHelper.IsPartialSelectionValid.
      if (attribute == null || selection == null)
        return false;
      bool flag=false;
      if (attribute == null || String.Compare(attribute.Name, "style", true) != 0)
        return false;
      if (selection.Text == String.Empty)
        flag = true;
      if (!flag && selection.Exists && selection.LogicalRange == attribute.Range)
        flag = true;
      if (!flag && selection.Exists)
      {
        // For example, a selection that takes in the attribute name but not the whole attribute
        // ends the check here.
        if (!attribute.ValueRange.Contains(selection.LogicalRange))
          return false;
      }
      if (!flag && 
          selection.Exists &&
          WholeValueSelected(attribute, selection))
        flag = true;
      //check for partial selection (approx.), note, I don't check for whitespaces on both edges and considered
      //     to be superfluous in the current context!
      if (!flag && selection.Exists)
        flag = AspHelper.IsPartialSelectionValid(attribute);
      return flag;
    }
    protected void LoadOptions()
    {
      // Replaces the cache outright, so the next read of Options sees the saved settings.
      _Options = OptExtractStyle.LoadOptions();
    }
    protected HtmlAttribute GetStyleAttribute(LanguageElement element)
    {
      // The caret element may be the attribute itself, a direct child of it, or a CSS property
      // declaration whose grandparent is the attribute. Anything else gives null.
      if (element == null )
        return null;
      HtmlAttribute res = element as HtmlAttribute;
      if (res == null)
      {
        if (element.Parent is HtmlAttribute)
          res = element.Parent as HtmlAttribute;
        else if (element.Parent is CssPropertyDeclaration)
          res = element.Parent.Parent as HtmlAttribute;
      }
      return res;
    }
    private void SetupSingleFileLinks(TextDocument styleAttributeDocument, TextDocument styleElementDocument, SourceRange idNameRange, SourceRange styleDefinitionRange)
    {
      // Same-document case: one linked identifier list in that document holds both ranges and is
      // invalidated once both are added.
      ILinkedIdentifierList NewLIDList = AspHelper.CreateNewLIDList(styleAttributeDocument);
      if (NewLIDList == null)
        return;
      NewLIDList.Add(idNameRange);
      NewLIDList.Add(styleDefinitionRange);
      NewLIDList.Invalidate();
    }
    private void SetupMultiFileLinks(TextDocument styleAttributeDocument, TextDocument styleElementDocument, SourceRange idNameRange, SourceRange styleDefinitionRange)
    {
        // Cross-document case: each range is qualified with its own source file so the container
        // can link across files.
        IMultiDocumentLinkedIdentifierContainter LIDNodes = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
        FileSourceRangeCollection ranges = new FileSourceRangeCollection();
        ranges.Add(new FileSourceRange(styleAttributeDocument.FileNode as SourceFile, idNameRange));
        ranges.Add(new FileSourceRange(styleElementDocument.FileNode as SourceFile, styleDefinitionRange));
        LIDNodes.AddRange(ranges);
    }
    private void SetupLinks(TextDocument styleAttributeDocument, TextDocument styleElementDocument, SourceRange idNameRange, SourceRange styleDefinitionRange)
    {
      // The choice is made by comparing document references, not file paths.
      if (styleAttributeDocument == styleElementDocument)
      {
        SetupSingleFileLinks(styleAttributeDocument, styleElementDocument, idNameRange, styleDefinitionRange);
        return;
      }
      SetupMultiFileLinks(styleAttributeDocument, styleElementDocument, idNameRange, styleDefinitionRange);
    }
    protected void Apply(ApplyRefactoringEventArgs ea)
    {
      // The order matters. The style attribute range is bound before any text is deleted, so it
      // follows the edits. The style definition is inserted only after the attribute text is
      // replaced. Lookups run only after the reparse that follows formatting. Every exit after
      // binding releases the bindings it made.
      TextDocument attributeDoc = ea.TextDocument;
      HtmlAttribute styleAttribute = GetStyleAttribute(ea.Element);
      if (styleAttribute == null)
        return;
      HtmlElement HeadElement = AspHelper.GetHeadElement(attributeDoc.FileNode as SourceFile, true);
      // Without a head the style definition writes one into the html element.
      bool hasHead = HeadElement != null;
      if (!hasHead)
        HeadElement = AspHelper.GetHtmlElement(attributeDoc.FileNode, true);
      if (HeadElement == null)
        return;
      TextDocument styleDefinitionDoc = attributeDoc;
      //note: that might be the case when this refactoring is called in a ASCX file
      //      (which embeds the target style into a separate ASPX file)
      if (attributeDoc.FileNode != HeadElement.FileNode as SourceFile)
      {
        // Activating the head's file also matters later: the style definition lookup below reads
        // CodeRush.Source.ActiveFileNode.
        TextDocument doc = CodeRush.File.Activate(HeadElement.FileNode.FilePath) as TextDocument;
        if (doc != null)
          styleDefinitionDoc = doc;
      }
      SourceRange insertionRange = HeadElement.Range;
      // Binding keeps the insertion range aligned while text is inserted in that document.
      insertionRange.BindToCode(styleDefinitionDoc);
      StyleDefinition styleDef = CreateStyleDefinition(styleDefinitionDoc, styleAttribute, ea.TextView.Selection);
      if (styleDef == null)
        return;
      AttributeDefinition attributeDef = CreateAttributeDefinition(styleDef.StyleName);
      if (attributeDef == null)
        return;
      // Taken before the deletion, so the replacement attribute goes where the removed text
      // started.
      SourcePoint NewAttributeSourcePoint = styleAttribute.Range.Start;
      styleAttribute.Range.BindToCode(attributeDoc);
      bool isPartialSelected = IsPartialAttributeSelected(styleAttribute, ea.TextView.Selection);
      // A partial selection deletes only the selected declarations. Otherwise the whole attribute,
      // name included, is removed.
      if (isPartialSelected) 
        attributeDoc.DeleteText(ea.TextView.Selection.Range);
      else
        attributeDoc.DeleteText(styleAttribute.Range);
      InsertAttributeDefinition(attributeDoc, styleAttribute, attributeDef, NewAttributeSourcePoint, isPartialSelected);
      CodeRush.Markers.Drop(attributeDoc, NewAttributeSourcePoint, MarkerStyle.Hidden);
      bool currentElementHasID = AspHelper.HasIDAttribute(styleAttribute.Parent as HtmlElement);
      SourceRange idNameRange = GetIDNameRange(styleAttribute, currentElementHasID, attributeDef, NewAttributeSourcePoint);
      // Bound before styleDef.Insert so that text inserted above it in the same document does not
      // leave the range stale.
      idNameRange.BindToCode(attributeDoc);
      styleDef.Insert();
      // When there was no head, the head written by styleDef.Insert is found after a reparse. Its
      // range replaces the html element range for formatting, if it is found.
      if (!hasHead)
      {
        CodeRush.Source.ParseIfTextChanged();
        HtmlElement newHead = AspHelper.GetHeadElement(styleDefinitionDoc.FileNode as SourceFile);
        if (newHead != null)
          insertionRange = newHead.Range;
      }
      styleDefinitionDoc.Format(insertionRange);
      CodeRush.Source.ParseIfTextChanged();
      styleDefinitionDoc.Format(insertionRange);
      CodeRush.Source.ParseIfTextChanged();
      SourceFile docFile = CodeRush.Source.ActiveFileNode as SourceFile;
      // Early exits release the same bindings as the normal end of the method.
      if (docFile == null)
      {
        idNameRange.RemoveBinding();
        styleAttribute.Range.RemoveBinding();
        insertionRange.RemoveAllBindings();
        return;
      }
      // Finds the inserted definition by name, class indicator and element type, searching within
      // the configured style scope.
      SourceRange styleDefinitionRange = AspHelper.GetStyleDefinitionRange(Options.StyleScope, docFile, styleDef.StyleName, styleDef.CssClassIndicator, styleDef.ElementType);
      if (styleDefinitionRange.IsEmpty)
      {
        idNameRange.RemoveBinding();
        styleAttribute.Range.RemoveBinding();
        insertionRange.RemoveAllBindings();
        return;
      }
      styleDefinitionRange.BindToCode(styleDefinitionDoc);
      // If the head is in the attribute's own file and an element there already carries class
      // equal to the new name, the link uses that attribute's value range instead of the computed offset.
      if (styleDefinitionDoc == attributeDoc)
        CorrectNameRange(ref idNameRange, styleDefinitionDoc.FileNode, styleDef.StyleName);
      SetupLinks(attributeDoc, styleDefinitionDoc, idNameRange, styleDefinitionRange);
      // Leaves the new definition selected in the document that holds it.
      styleDefinitionDoc.ActiveView.Select(styleDefinitionRange);
      idNameRange.RemoveBinding();
      styleAttribute.Range.RemoveBinding();
      insertionRange.RemoveAllBindings();
      styleDefinitionRange.RemoveAllBindings();
    }
    private void CorrectNameRange(ref SourceRange idNameRange, LanguageElement fileNode, string styleName)
    {
      // The lookup accepts only an exact, case-sensitive match between the class value and the
      // style name. When there is a match, the link target becomes that attribute's value range.
      string id = "class";
      HtmlElement element = AspHelper.FindElementByAttributeValue(fileNode, id, styleName);
      if (element == null || element.Attributes == null || element.Attributes.Count == 0)
        return;
      HtmlAttribute attribute = element.Attributes[id];
      if (attribute == null || attribute.Value != styleName)
        return;
      idNameRange = attribute.ValueRange;
    }
    protected string GetStyleCode(HtmlAttribute attribute, TextViewSelection selection)
    {
      // For style="color:red; margin:0" with "margin:0" selected, only "margin:0" is returned.
      // With no selection, or the whole value selected, the full value is returned.
      if (selection == null || !IsPartialAttributeSelected(attribute, selection))
        return attribute.Value;
      return selection.Text;
    }
    private bool WholeValueSelected(HtmlAttribute attribute, TextViewSelection selection)
    {
      // A selection that exactly matches either the value range or the full attribute range counts
      // as whole.
      if (attribute == null || selection == null)
        return false;
      return selection.LogicalRange == attribute.ValueRange ||
             selection.LogicalRange == attribute.Range;
    }
    private bool IsPartialAttributeSelected(HtmlAttribute attribute, TextViewSelection selection)
    {
      // With no selection this is false, so a bare caret is treated as taking the whole attribute.
      return selection.Exists && !WholeValueSelected(attribute, selection);
    }
    private SourceRange GetStrikeThroughRange(HtmlAttribute attribute, TextViewSelection selection, bool isPartialSelected)
    {
      // The part shown struck out in the preview is the same text Apply would delete.
      if (selection == null || !selection.Exists)
        return attribute.Range;
      if (!isPartialSelected)
        return attribute.Range;
      return selection.Range;
    }
    protected void PreparePreview(PrepareContentPreviewEventArgs ea)
    {
      // Builds the same definitions as Apply but edits nothing. It marks the insert point at the
      // top of the struck-out range, previews the trimmed style code at the definition's preview
      // point, and previews the new attribute only when the parent element has no ID attribute.
      HtmlAttribute attribute = GetStyleAttribute(ea.Element);
      if (attribute == null || ea.TextView == null)
        return;
      StyleDefinition styleDef = CreateStyleDefinition(ea.TextDocument, attribute, ea.TextView.Selection);
      if (styleDef == null)
        return;
      AttributeDefinition attributeDef = CreateAttributeDefinition(styleDef.StyleName);
      if (attributeDef == null)
        return;
      bool isPartialSelected = IsPartialAttributeSelected(attribute, ea.TextView.Selection);
      SourceRange strikethroughRange = GetStrikeThroughRange(attribute, ea.TextView.Selection, isPartialSelected);
      ea.AddInsertSymbol(strikethroughRange.Top);
      ea.AddStrikethrough(strikethroughRange);
      CreateStylePreviewWindow(ea, styleDef);
      if (!AspHelper.HasIDAttribute(attribute.Parent as HtmlElement))
        CreateAttributePreviewWindow(ea, attribute, attributeDef.AttributeString);
    }
    private void CreateStylePreviewWindow(PrepareContentPreviewEventArgs ea, StyleDefinition styleDef)
    {
      if (ea.TextView == null || styleDef == null)
        return;
      ea.AddCodePreview(styleDef.PreviewPoint, styleDef.StyleCode.Trim());
    }
    private void CreateAttributePreviewWindow(PrepareContentPreviewEventArgs ea, HtmlAttribute attribute, string previewCode)
    {
      if (ea.TextView == null || attribute == null || CodeRush.StrUtil.IsNullOrEmpty(previewCode))
        return;
      SourcePoint previewPoint = new SourcePoint(attribute.StartLine, attribute.StartOffset);
      ea.AddCodePreview(previewPoint, previewCode);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    protected void ESOptionsChanged(OptionsChangedEventArgs ea)
    {
      // Reloads only when this plug-in's options page is among the pages that changed.
      if (ea.OptionsPages.Contains(typeof(OptExtractStyle)))
        LoadOptions();
    }
  }
}

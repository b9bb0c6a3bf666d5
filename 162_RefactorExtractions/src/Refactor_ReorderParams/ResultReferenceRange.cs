/*
 * Tracks one element reference expression inside a CodeRange as a TextReference, so that its text
 * can later be replaced through ChangeReference.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderParams
{
  public class ResultReferenceRange
  {    
    private TextReference _ExpressionReference;
    private CodeRange _CodeRange;

    /// <summary>
    /// The expression's range is extracted relative to the start of the code range's SaveTextRange
    /// and then registered as a reference of that code range.
    /// </summary>
    public ResultReferenceRange(CodeRange codeRange, ElementReferenceExpression expression)
    {
      _CodeRange = codeRange;
      SourcePoint point = codeRange.SaveTextRange.Start;
      SourceRange range = expression.Range.ExtractFromDocument(point);
      _ExpressionReference = codeRange.CreateReference(range);
    }    

    public void ChangeReference(string text)
    {
      _ExpressionReference.Text = text;
    }    

    public TextReference ExpressionReference
    {
      get { return _ExpressionReference; }
    }
  }
}

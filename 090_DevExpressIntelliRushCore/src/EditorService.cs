/*
 * Wraps the current text view of an IntelliRush session. It gives access to the view's buffer, the
 * document file path, the whole buffer text, the caret position and the part of the active
 * completion span from the last dot on. Initialize must be given a view before the view-based
 * members are used; it also drops the cached document, so the document is looked up again for the
 * new view. CurrentText and GetCaretPosition read through the session context, the caret through
 * its editor's view rather than this instance's.
 */
using System;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.IntelliRush.Core {
  public class EditorService
  {
    private ITextDocument _TextDocument;
    private ITextView _TextView;
    private IIntelliRushSessionContext _Context;
    public string DocumentFilePath { 
      get {
        if(TextDocument != null)
          return TextDocument.FilePath;
        return null;
      } 
    }
    public ITextDocument TextDocument {
      get {
        // Read once from the buffer properties and kept until the next Initialize. The lookup
        // yields null when the buffer has no document.
        if(_TextDocument == null && TextBuffer != null) 
          TextBuffer.Properties.TryGetProperty<ITextDocument>(typeof(ITextDocument), out _TextDocument);
        return _TextDocument;
      }
    }
    public ITextBuffer TextBuffer {
      get {
        if(TextView == null)
          return null;
        return TextView.TextBuffer;
      }
    }
    public ITextView TextView {
      get {
        return _TextView;
      }
    }
    public virtual string CurrentText
    {
      get
      {
        CompletionSet completionSet = _Context.Intellisense.SelectedCompletionSet;
        if(completionSet == null)
          return string.Empty;
        var trackingSpan = completionSet.ApplicableTo;
        if(trackingSpan == null)
          return string.Empty;
        var snapshot = trackingSpan.TextBuffer.CurrentSnapshot;
        string currentTest = trackingSpan.GetText(snapshot);
        
        // Keeps the text from the last dot on, dot included: "foo.Ba" gives ".Ba", "foo." gives an
        // empty string, and text without a dot is returned whole.
        int indexOfLastDot = currentTest.LastIndexOf(".");
        if(indexOfLastDot > -1)
        {
          if(indexOfLastDot < currentTest.Length - 1)
            currentTest = currentTest.Substring(indexOfLastDot);
          else
            currentTest = string.Empty;
        }
        return currentTest;
      }
      set
      {
        // The property is read-only in practice; any assignment throws NotSupportedException.
        throw new NotSupportedException();
      }
    }
    public string BufferText {
      get {
        IVsTextView textView;
        if(!TextView.Properties.TryGetProperty<IVsTextView>(typeof(IVsTextView), out textView) || textView == null)
          return null;
        IVsTextLines textLines;
        textView.GetBuffer(out textLines);
        if(textLines == null) 
          return null;
        string bufferText;
        int lineCount;
        int lineLen;
        textLines.GetLineCount(out lineCount);
        textLines.GetLengthOfLine(lineCount - 1, out lineLen);
        textLines.GetLineText(0, 0, lineCount - 1, lineLen, out bufferText);
        return bufferText;
      }
    }
    void Clear() {
      _TextDocument = null;
      _TextView = null;
    }
    public EditorService(IIntelliRushSessionContext context) {
      _Context = context;
    }
    public void Initialize(ITextView textView) {
      Clear();
      _TextView = textView;
    }
    public int GetCaretPosition() {
      return _Context.Editor.TextView.Caret.Position.BufferPosition.Position;
    }
  }
}

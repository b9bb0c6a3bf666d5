/*
 * Underlines the identifier under the mouse while only Control is held, shows a declaration hint
 * for it, and navigates to its declaration on a Control+left click. A hover, or a Control key-down
 * replaying the last hovered position, calls InvalidateNameRangeIfNeeded. That calls
 * NeedInvalidation, which finds the node, checks that the mouse is inside its name rectangle,
 * resolves the declaration and records the element, declaration, view and document in shared
 * fields. A line adornment and the hint are then added for that element. A click runs
 * ExecuteNavigation from those fields. Key-up, losing focus, any text change, or a parse or close
 * of the tracked document call StopWorking, which removes the adornment, closes the hint and
 * clears the fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;

using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;
using KeyDownEventArgs = DevExpress.CodeRush.Core.KeyDownEventArgs;
using KeyUpEventArgs = DevExpress.CodeRush.Core.KeyUpEventArgs;
namespace CR_ClickIdentifer
{
  public class ClickIdentifierPlugIn : StandardPlugIn
  {
    /// <summary>
    /// The open hint; its Navigate event stays subscribed while this is non-null, and CloseHint
    /// unsubscribes it before dropping it.
    /// </summary>
    private DeclarationViewHint _Hint;
    /// <summary>
    /// The element whose name is underlined; only NeedInvalidation sets it, after its declaration
    /// has resolved, and null means nothing is tracked.
    /// </summary>
    private LanguageElement _ElementAtCursor;
    /// <summary>
    /// Document of the tracked element; BeforeParse and DocumentClosing compare against it so that
    /// only work on this document ends tracking.
    /// </summary>
    private TextDocument _DocumentWeAreMovingOver;
    private TextView _TextViewWeAreMovingOver;
    /// <summary>
    /// Client-area rectangle of the tracked name, used to require the mouse to be over the name
    /// itself and not just near that position.
    /// </summary>
    private Rect _NameRect;
    /// <summary>
    /// Declaration resolved for the tracked element; a click navigates only when this is non-null.
    /// </summary>
    private IElement _Declaration;
    /// <summary>
    /// Taken from the Ctrl state of each key-down and cleared by any key-up or by losing focus.
    /// </summary>
    private bool _ControlKeyPressed = false;
    private LineAdornment _Adornment = null;
    private System.ComponentModel.IContainer components;

    #region Variables
    /// <summary>
    /// Both colours start at the same value as the option's default, and ApplySettings overwrites
    /// them in the constructor.
    /// </summary>
    private DevExpress.ZenmeRix.Platform.Drawing.Color _DXUnderlineColor = DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb(129, 37, 233);
    private System.Drawing.Color _UnderlineColor = System.Drawing.Color.FromArgb(129, 37, 233);
    /// <summary>
    /// Last hovered position, replayed on a Control key-down so that the underline appears without
    /// moving the mouse.
    /// </summary>
    private SourcePoint _LastCharPosition = SourcePoint.Empty;
    /// <summary>
    /// Virtual-key codes for generic, left and right Control and the left mouse button, the only
    /// keys AnotherKeyPressed ignores.
    /// </summary>
    private const uint VK_RCONTROL = 0xA3, VK_LCONTROL = 0xA2, VK_CONTROL = 0x11, VK_LBUTTON = 0x1;
    #endregion

    #region Constructors
    public ClickIdentifierPlugIn()
    {
      InitializeComponent();
      ApplySettings();
    }

    #endregion

    #region PlugIn Overrides

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      // Keyboard and focus events come from the global EventNexus rather than from the plug-in's
      // own events, so they are subscribed here and removed again in FinalizePlugIn.
      EventNexus.KeyDown +=new KeyDownEventHandler(EventNexus_KeyDown);
      EventNexus.KeyUp   +=new KeyUpEventHandler(EventNexus_KeyUp);
      EventNexus.VisualStudioDeactivated +=new DefaultHandler(EventNexus_VisualStudioDeactivated);
      EventNexus.EditorMouseLeave+=new EditorEventHandler(EventNexus_EditorMouseLeave);
    }

    public override void FinalizePlugIn()
    {
      // Unsubscribing with new delegate instances works because delegate equality compares target
      // and method.
      EventNexus.KeyDown -= new KeyDownEventHandler(EventNexus_KeyDown);
      EventNexus.KeyUp   -= new KeyUpEventHandler(EventNexus_KeyUp);
      EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
      EventNexus.EditorMouseLeave-=new EditorEventHandler(EventNexus_EditorMouseLeave);
      base.FinalizePlugIn();
    }
    #endregion
    #region Events
    /// <summary>
    /// Runs on every foreground paint while an element is tracked and only Control is down, drawing
    /// the underline and redrawing the name in the underline colour.
    /// </summary>
    private void ClickWordPlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
    {
        if (_ElementAtCursor == null || !ControlKeyDown || ea == null || AnotherKeyPressed())
            return;
        SourcePoint point = _ElementAtCursor.NameRange.Top;
        // The underline length is the name's character count, starting at the top of the element's
        // name range.
        ea.DrawLine(point.Line, point.Offset, _ElementAtCursor.Name.Length, _UnderlineColor);
        ea.OverlayText(_ElementAtCursor.Name, point.Line, point.Offset, _UnderlineColor);
    }

    private void ClickWordPlugIn_EditorMouseMove(EditorMouseEventArgs ea)
    {
      // Records the view only; the element under the mouse is resolved on hover, not on every
      // move.
      _TextViewWeAreMovingOver = ea.TextView;
    }
    private void ClickWordPlugIn_BeforeParse(BeforeParseEventArgs ea)
    {
      // Parses of other documents are ignored, so tracking survives edits elsewhere.
      if(ea.TextDocument != _DocumentWeAreMovingOver || !IsAvailable())
        return;
      StopWorking();
    }
    
    private void ClickWordPlugIn_DocumentClosing(DocumentEventArgs ea)
    {
      if(ea.Document != _DocumentWeAreMovingOver || !IsAvailable())
        return;
      StopWorking();
    }

    private void ClickWordPlugIn_TextChanged(TextChangedEventArgs ea)
    {
      // Unlike parse and close, any text change in any document ends tracking.
      StopWorking();
    }
    private void ClickWordPlugIn_EditorMouseDown(EditorMouseEventArgs ea)
    {
      if (!ClickWordOptions.NavigateToDeclaration || !ControlKeyDown || ea.Button != MouseButtons.Left || AnotherKeyPressed() || ea.TextView == null)
        return;
      // With nothing tracked yet, for example a click before any hover, the element under the
      // mouse is resolved now, and NeedInvalidation fills _Declaration on success.
      if(_Declaration == null)
      {
        _TextViewWeAreMovingOver = ea.TextView;
        int line, column;
        _TextViewWeAreMovingOver.GetLineAndColumnUnderMouse(out line, out column);
        // Non-positive line or column values are taken to mean the mouse is not over text.
        if(line <= 0 || column <= 0)
          return;
        SourcePoint position = new SourcePoint(line, column);
        if(!NeedInvalidation(position))
          return;
      }
      if(_Declaration == null)
        return;
      // Cancelling the mouse-down keeps the editor from handling the click itself before
      // navigation runs.
      ea.Cancel = true;
      ExecuteNavigation();
    }

    private void ehHint_Navigate(object sender, EventArgs e)
    {
      ExecuteNavigation();
    }

    private void EventNexus_KeyUp(KeyUpEventArgs ea)
    {
      // A key-up of any key, not only Control, clears the flag.
      _ControlKeyPressed = false;
      StopWorking();
    }
    
    private void EventNexus_KeyDown(KeyDownEventArgs ea)
    {
      // A key-down with Control held replays the last hover; if another key is down too,
      // InvalidateNameRangeIfNeeded stops tracking instead.
      _ControlKeyPressed = ea.CtrlKeyDown;
      if(_ControlKeyPressed && !_LastCharPosition.IsEmpty)
        InvalidateNameRangeIfNeeded(_LastCharPosition);
    }

    private void ClickWordPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      // Options are reloaded only when this plug-in's own options page took part in the change.
      if(ea.OptionsPages.Contains(typeof(OptClickWord)))
        ApplySettings();
    }

    public bool ControlKeyDown
    {
      get { return _ControlKeyPressed; }
    }
    private void ClickIdentifierPlugIn_EditorMouseHover(EditorMouseHoverEventArgs ea)
    {
      if(ea.TextView == null)
        return;
      // This runs before the view is stored, so NeedInvalidation uses the view recorded by the
      // last mouse move.
      InvalidateNameRangeIfNeeded(ea.Position);
      _TextViewWeAreMovingOver = ea.TextView;
    }
    
    private void EventNexus_VisualStudioDeactivated()
    {
      _ControlKeyPressed = false;
      StopWorking();
    }

    private void EventNexus_EditorMouseLeave(EditorEventArgs ea)
    {
      // With the view cleared, NeedInvalidation returns false until the mouse moves over an editor
      // again.
      _TextViewWeAreMovingOver = null;
    }
    #endregion
    #region Support Routines

    private void ApplySettings()
    {
      ClickWordOptions.LoadSettings();
      // The adornment takes a ZenmeRix colour and the painter a System.Drawing colour; both are
      // built from the same option, alpha dropped for the adornment.
      _DXUnderlineColor = DevExpress.ZenmeRix.Platform.Drawing.Color.FromRgb(ClickWordOptions.OverlayColor.R, ClickWordOptions.OverlayColor.G, ClickWordOptions.OverlayColor.B);
      _UnderlineColor = ClickWordOptions.OverlayColor;
    }


    private void CloseHint()
    {
      if(_Hint != null)
      {
        _Hint.Navigate -= new EventHandler(ehHint_Navigate);
        _Hint.HideHint();
      }
      _Hint = null;
    }

    private void DropBeacon()
    {
      TextView textView = CodeRush.TextViews.Active;
      if (textView == null)
        return;
      int selectionStart = textView.Caret.Line;
      int selectionLength = textView.Caret.Offset;
    }

    /// <summary>
    /// Drops a beacon marker at the start of the clicked name in the active document, only when the
    /// DropMarker option is on.
    /// </summary>
    private void DropMarker(LanguageElement elementAtCursor)
    {
      if (!ClickWordOptions.DropMarker)
        return;
      TextDocument td = CodeRush.Documents.ActiveTextDocument;
      if(td == null || elementAtCursor == null)
        return;
      SourcePoint position = GetElementNameRange(elementAtCursor).Start;
      if(td == null || position.IsEmpty)
        return;
      CodeRush.Markers.Drop(td, position, MarkerStyle.Beacon, 0, false, true);
    }

    /// <summary>
    /// Used for declarations in referenced assemblies: C++ searches the Object Browser by full
    /// name, and other languages put the caret on the clicked name and run Go To Definition, which
    /// acts on the caret position.
    /// </summary>
    private void PerformVSNavigation(IElement declaration, LanguageElement elementAtCursor)
    {
      if(declaration == null || elementAtCursor == null)
        return;
      if(CodeRush.Language.IsCPlusPlus)
      {
        CodeRush.Command.Execute("View.ObjectBrowserSearch", declaration.FullName);
        CodeRush.Command.Execute("View.ObjectBrowserFilterToType");
      }
      else 
      {
        CodeRush.Caret.MoveTo(elementAtCursor.NameRange.Start);
        CodeRush.Command.Execute("Edit.GoToDefinition");
      }
    }

    /// <summary>
    /// Converts a client point to line and column, maps it to non-virtual source coordinates and
    /// returns the node there.
    /// </summary>
    private LanguageElement GetElementUnderMouse(TextView textView, System.Drawing.Point clientPosition)
    {
      if(textView == null)
        return null;
      int line, column;
      textView.GetLineAndColumn(clientPosition, out line, out column);
      SourcePoint position = textView.GetNonVirtualCoordinates(line, column);
      return CodeRush.Source.GetNodeAt(position);
    }

    /// <summary>
    /// Removes the adornment from the view it was added to, which may differ from the current view.
    /// </summary>
    private void InvalidateNameRange()
    {
        if (_Adornment != null && _Adornment.TextView != null)
            _Adornment.TextView.RemoveAdornment(_Adornment);
        _Adornment = null;
    }

    private static bool IsAvailable()
    {
      return ClickWordOptions.IsEnabled && ValidContext();
    }


    // If in a referenced assembly return the same element from another project of the solution.
    private IElement TryGetProjectDeclaration(IElement declaration)
    {
      // Source declarations come back unchanged, and at least two projects are needed because the
      // active project is skipped.
      if(declaration == null || !declaration.InReferencedAssembly)
				return declaration;
      IElement element = null;
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			ProjectElement project = CodeRush.Source.ActiveProject;
      if(solution == null || project == null)
				return declaration;
			int count = solution.ProjectElements.Count;
			if(count < 2)
				return declaration;
			// The first other project that yields a match wins; when none does, the original
			// declaration is returned.
			for(int i = 0; i < count; i++)
			{
				ProjectElement element2 = solution.ProjectElements[i] as ProjectElement;
				if(element2 != null && element2 != project)
				{
					try
					{
            // A type is searched by full name; for a member, its parent type is found by full name
            // and the member is then looked up by name, so member Bar of type Ns.Foo means
            // FindMember("Bar") on the project's Ns.Foo.
            ITypeElement typeElement = declaration as ITypeElement;
            bool flag = typeElement != null;
            if(!flag)
              typeElement = declaration.ParentType;
            // A missing parent type ends the whole search; a type not found in a project moves on
            // to the next project.
            if(typeElement == null)
              return declaration;
            ITypeElement element4 = element2.FindElementByFullName(typeElement.FullName, false, true) as ITypeElement;
            if(element4 == null)
              continue;
            if(flag)
              element = element4;
            else
              element = element4.FindMember(declaration.Name);
					}
					catch
					{
						// Any exception counts as not found in this project, and the search goes
						// on.
						element = null;
					}
          if(element != null)
          {
            return element;
          }
        }
			}
      return declaration;
    }

    /// <summary>
    /// False when the declaration has no name ranges, the element has no name range, or the element
    /// is the declaration's own name, so hovering a declaration's name offers no navigation to
    /// itself.
    /// </summary>
    private bool IsValidDeclaration(LanguageElement elementUnderMouse, IElement declaration)
    {
      if(declaration.NameRanges == null || declaration.NameRanges.Count <= 0)
        return false;
      SourceRange sourceRange = GetElementNameRange(elementUnderMouse);
      if(sourceRange.IsEmpty)
        return false;
      if(declaration.NameRanges[0].Contains(sourceRange.Start))
        return false;
      return true;
    }

    private bool SetElementAtCursorDeclaration(LanguageElement elementUnderMouse)
    {
      if(elementUnderMouse == null)
        return false;
      IElement declaration;
      try
      {
        declaration = elementUnderMouse.GetDeclaration();
      }
      catch
      {
        return false;
      }
      // Rejects declarations with an empty name or the name "void", compared case-insensitively; a
      // throwing GetDeclaration also counts as no declaration.
      if(declaration == null || string.IsNullOrEmpty(declaration.Name) || declaration.Name.ToLower().CompareTo("void") == 0)
        return false;
      // Referenced-assembly declarations skip the name-range check.
      if(!declaration.InReferencedAssembly && !IsValidDeclaration(elementUnderMouse, declaration))
        return false;
      _Declaration = declaration;
      return true;
    }
 
    private void ClearVariables()
    {
      _ElementAtCursor = null;
      _Declaration = null;
      _TextViewWeAreMovingOver = null;
      _DocumentWeAreMovingOver = null;
    }

    /// <summary>
    /// Ends tracking in full: adornment, hint and every shared field.
    /// </summary>
    private void StopWorking()
    {
      InvalidateNameRange();
      CloseHint();
      ClearVariables();
    }

    private void ShowHint()
    {
      CloseHint();
      try
      {
        // Any exception while building or showing the hint is swallowed so hovering keeps working.
        _Hint = new DeclarationViewHint(_Declaration, GetElementNameRange(_ElementAtCursor));
        if(_Hint != null)
        {
          _Hint.Navigate += new EventHandler(ehHint_Navigate);
          _Hint.ShowHint();
        }
      }
      catch {}
    }

    private static SourceRange GetElementNameRange(LanguageElement element)
    {
      if(element == null)
        return SourceRange.Empty;
      // For an HTML attribute the value range is underlined and matched instead of the name.
      if(element is HtmlAttribute)
        return ((HtmlAttribute)element).ValueRange;
      return element.NameRange;
    }

    /// <summary>
    /// Returns true only when a new element has become tracked; the element already tracked returns
    /// false so it is not re-adorned on each hover.
    /// </summary>
    private bool NeedInvalidation(SourcePoint charPosition)
    {
      // The view is copied first because StopWorking clears the field; it is restored once the new
      // element is accepted.
      TextView textView = _TextViewWeAreMovingOver;
      if(!IsAvailable() || textView == null || charPosition.IsEmpty)
        return false;
      LanguageElement element = CodeRush.Source.GetNodeAt(charPosition);
      if(element == null || _ElementAtCursor == element)
        return false;
      SourceRange nameRange = GetElementNameRange(element);
      if (nameRange.IsEmpty)
        return false;
      System.Drawing.Point clientPosition;
      try
      {
        // Cursor.Position is in screen coordinates and is converted to the view's client
        // coordinates; a failed conversion is treated as no element.
        clientPosition = textView.ToClientPoint(System.Windows.Forms.Cursor.Position);
      }
      catch
      {
        return false;
      }
      // The old element's tracking ends here, before the rectangle check, so moving onto another
      // name clears the old underline even when the new one is rejected.
      StopWorking();
      _NameRect = textView.GetRectangleFromSourceRange(nameRange);
      if(!_NameRect.Contains(new DevExpress.ZenmeRix.Platform.Drawing.Point(clientPosition.X, clientPosition.Y)))
        return false;
      if(!SetElementAtCursorDeclaration(element))
          return false;
      _ElementAtCursor = element;
      _TextViewWeAreMovingOver = textView;
      _DocumentWeAreMovingOver = _TextViewWeAreMovingOver.TextDocument;
      return true; 
    }

    private void InvalidateNameRangeIfNeeded(SourcePoint charPosition)
    {
      // Stored before the checks so that a later Control press can replay a position seen while
      // Control was up.
      _LastCharPosition = charPosition;
      if(!ControlKeyDown || AnotherKeyPressed() || charPosition.IsEmpty)
      {
        StopWorking();
        return;
      }
      if(!NeedInvalidation(charPosition))
        return;
      // Removes any previous adornment so that only one is ever shown.
      InvalidateNameRange();
      _Adornment = new LineAdornment(_TextViewWeAreMovingOver, GetElementNameRange (_ElementAtCursor), _DXUnderlineColor);
      _TextViewWeAreMovingOver.AddAdornment(_Adornment);
      ShowHint();
    }
    
    
    

    private static bool ValidContext()
    {
      // Requires focus in the code editor with no menu open and the caret not in a linked
      // identifier, navigation field, navigation link or text field.
      return CodeRush.Context.Satisfied("System\\Menu Active") == ContextResult.NotSatisfied &&
             CodeRush.Context.Satisfied("Focus\\Documents\\Source\\Code Editor") == ContextResult.Satisfied &&
              CodeRush.Context.Satisfied ("System\\In Linked Identifier") == ContextResult.NotSatisfied &&
              CodeRush.Context.Satisfied ("System\\In Nav Field") == ContextResult.NotSatisfied && 
              CodeRush.Context.Satisfied ("System\\In Nav Link") == ContextResult.NotSatisfied && 
              CodeRush.Context.Satisfied ("System\\In TextField") == ContextResult.NotSatisfied ;
    }


    private bool AnotherKeyPressed()
    {
      byte[] keyboardState = new byte[256];
      // GetKeyboardState fills one byte per virtual key, with the high bit set for a key that is
      // down; when the call fails no other key is reported.
      if(NativeMethods.GetKeyboardState(keyboardState))
      {
        for(uint i = 0; i < keyboardState.Length; i ++)
        {
          if((keyboardState[i] & 0x80) != 0 && i != VK_RCONTROL && i !=VK_LCONTROL && i != VK_CONTROL && i != VK_LBUTTON)
            return true;        
        }
      }
      return false;
    }

    private void ExecuteNavigation()
    {
      // Copied before StopWorking, which nulls both fields.
      IElement elementToNavigate = _Declaration;
      LanguageElement elementUnderMouse = _ElementAtCursor;
      StopWorking();
      if(elementToNavigate == null || elementUnderMouse == null)
        return;
      // Clearing the flag keeps the underline from coming back after navigation until Control is
      // pressed again.
      _ControlKeyPressed = false;
      ExecuteNavigation(elementToNavigate, elementUnderMouse);
    }

    private void ExecuteNavigation(IElement element, LanguageElement elementUnderMouse)
    {
      try
      {
        if(element == null || elementUnderMouse == null)
          return;
        // Prefers the same declaration from a source project, but falls back to the original if
        // the substitute fails the name-range check.
        IElement declaration = TryGetProjectDeclaration(element);
        if(!IsValidDeclaration(elementUnderMouse, declaration))
          declaration = element;
        if(declaration.InReferencedAssembly)
        {
          DropMarker(elementUnderMouse);
          PerformVSNavigation(declaration, elementUnderMouse);
        }
        else 
        {
          DropMarker(elementUnderMouse);
          CodeRush.Navigation.Navigate(declaration, true);
          DropBeacon();
        }
      }
      catch(Exception excp)
      {
        // Navigation errors are logged rather than passed to the editor.
        Log.SendException(excp);
      }
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ((ISupportInitialize)(this)).BeginInit();
            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.ClickWordPlugIn_DocumentClosing);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ClickWordPlugIn_OptionsChanged);
            this.BeforeParse += new DevExpress.CodeRush.Core.BeforeParseEventHandler(this.ClickWordPlugIn_BeforeParse);
            this.EditorMouseHover += new DevExpress.CodeRush.Core.EditorMouseHoverEventHandler(this.ClickIdentifierPlugIn_EditorMouseHover);
            this.EditorMouseDown += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.ClickWordPlugIn_EditorMouseDown);
            this.EditorMouseMove += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.ClickWordPlugIn_EditorMouseMove);
            this.EditorPaintForeground += new DevExpress.CodeRush.Core.EditorPaintEventHandler(this.ClickWordPlugIn_EditorPaintForeground);
            this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.ClickWordPlugIn_TextChanged);
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
    
  }
}

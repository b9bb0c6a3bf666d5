/*
 * Shows the call stack report in a WebBrowser and turns clicks on its links into IDE navigation.
 * The constructor subscribes to the browser's Navigating event and then builds and loads the
 * report. Each later navigation's URL is split on '*' and dispatched by its first segment to the
 * type, member, anonymous method or file-and-line handler, and a handled link cancels the browser
 * navigation so the report stays shown. When a link matches several elements, a
 * NavigationPopupMenu lists them, and navigation happens when one is accepted.
 */
using MessagesLog = DevExpress.CodeRush.Diagnostics.Messages.Log;
using UserInterfaceLog = DevExpress.CodeRush.Diagnostics.UserInterface.Log;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core.CallStack {
  public class CallStackNavigator {
    /// <summary>
    /// Subtracted from the cursor height so the popup appears just below the pointer.
    /// </summary>
    private const int INT_CursorHeightAdjust = 11;

    private readonly HtmlReport _Report;
    private readonly WebBrowser _Browser;
    private readonly CallStackInfo _CallStack;
    private NavigationPopupMenu _PopupMenu;
    
    public CallStackNavigator(HtmlReport report, CallStackInfo callStack, WebBrowser browser) {
      _Browser = browser;
      _Report = report;
      _CallStack = callStack;
      // Subscribed before RefreshBrowser loads the report, so the first navigation also passes
      // through the handler. The report file's URL has no '*', splits into one part and is allowed
      // through.
      _Browser.Navigating += wbExceptionDetails_Navigating;
      RefreshBrowser();
    }
    public void RefreshBrowser() {
      _Report.BuildHtml();
      _Browser.Navigate(_Report.HtmlResultFile);
    }
    public void CleanUp() {
      _Report.CleanUp();
    }
    /// <summary>
    /// Any exception while navigating is logged and the browser navigation is cancelled, so a
    /// failed click never replaces the report.
    /// </summary>
    private void wbExceptionDetails_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
      try {
        string[] lParts = e.Url.OriginalString.Split('*');
        if (DoNavigation(lParts))
          e.Cancel = true;
      }
      catch (Exception ex) {
        MessagesLog.SendException(ex);
        e.Cancel = true;
      }
    }
    /// <summary>
    /// Fewer than two segments means an ordinary URL, which the browser may follow. The command
    /// token is matched with EndsWith, so text before it in the first segment is ignored, and any
    /// link that is not a type, member or anonymous method link is treated as "path*line".
    /// </summary>
    protected virtual bool DoNavigation(string[] param) {
      if (param == null || param.Length < 2)
        return false;
      if (param[0].EndsWith("Type"))
        return NavigateToType(param);
      if (param[0].EndsWith("Member"))
        return NavigateToMember(param);
      if (param[0].EndsWith("AnonymousMethod"))
        return NavigateToAnonymousMethod(param);
      return NavigateToFileAndLine(param);
    }

    private bool NavigateToType(string[] parameters) {
      if (parameters == null || parameters.Length < 3)
        return false;
      int lineIndex;
      if (!int.TryParse(parameters[1], out lineIndex))
        return false;
      // The frame index from the link indexes the same call stack the report was built from.
      StackLineInfo stackLine = _CallStack[lineIndex];
      TypeInfo type = stackLine.FindTypeInfo(parameters[2]);
      // A failed lookup still returns true, so the browser does not try to follow the link.
      if (type == null) {
        UserInterfaceLog.SendMsg("Cannot navigate to type");
        return true;
      }
      // The frame's file name is used as a search hint only when the clicked type is the frame's
      // own type, compared by reference. Parameter and generic argument types on the same line are
      // searched without it.
      IEnumerable<ITypeElement> typeElements = type.GetMatchingTypeElements((object)type == (object)stackLine.Type ? stackLine.FileName : string.Empty, SearchReason.Navigation);
      if (typeElements == null || !typeElements.Any()) {
        UserInterfaceLog.SendMsg("Cannot navigate to type");
        return true;
      }
      // One match navigates directly, and several open a popup to choose from.
      if (typeElements.Count() == 1)
        NavigateToElement((IElement)typeElements.First(), false);
      else
        ShowPopupWithNavigationTargets(typeElements.OfType<IElement>());
      return true;
    }
    private bool NavigateToMember(string[] parameters) {
      if (parameters == null || parameters.Length < 2)
        return false;
      int lineIndex;
      if (!int.TryParse(parameters[1], out lineIndex))
        return false;
      StackLineInfo stackLine = _CallStack[lineIndex];
      IEnumerable<IMemberElement> memberElements = stackLine.GetMatchingMembers();
      if (memberElements == null || !memberElements.Any()) {
        UserInterfaceLog.SendMsg("Cannot navigate to member");
        return true;
      }
      if (memberElements.Count() == 1)
        NavigateToElement((IElement)memberElements.First(), false);
      else
        ShowPopupWithNavigationTargets(memberElements.OfType<IElement>());
      return true;
    }
    private bool NavigateToAnonymousMethod(string[] parameters) {
      if (parameters == null || parameters.Length < 2)
        return false;
      int lineIndex;
      if (!int.TryParse(parameters[1], out lineIndex))
        return false;
      StackLineInfo stackLine = _CallStack[lineIndex];
      IAnonymousMethodExpression anonymousMethod = stackLine.GetMatchingAnonymousMethod();
      if (anonymousMethod == null) {
        UserInterfaceLog.SendMsg("Cannot navigate to anonymous method");
        return true;
      }
      NavigateToElement(anonymousMethod, false);
      return true;
    }
    private static bool NavigateToFileAndLine(string[] parameters) {
      if (parameters == null || parameters.Length < 2)
        return false;
      // Converts the UNC path written by the report builder back to a drive path.
      string fileName = ConvertUncToPath(parameters[0]);
      int lineNumber;
      if (!int.TryParse(parameters[1], out lineNumber))
        return false;
      SourceRange selectionRange = SourceRange.Empty;
      // A third segment carries the selection range.
      if (parameters.Length == 3)
        selectionRange = ParseSelection(parameters[2]);
      // Activates the file and then works with whichever text view is active. With no view or
      // document, the link still counts as handled.
      CodeRush.File.Activate(fileName);
      TextView textView = CodeRush.TextViews.Active;
      if (textView == null || textView.TextDocument == null)
        return true;
      int columnNumber = 0;
      if (selectionRange.IsEmpty) {
        string lineText = textView.TextDocument.GetLine(lineNumber);
        // Counts leading whitespace, and the increment then makes a one-based column of the first
        // non-blank character. For example, four leading spaces give column 5.
        for (; columnNumber < lineText.Length && char.IsWhiteSpace(lineText[columnNumber]); ++columnNumber) ;
        columnNumber++;
        textView.Caret.MoveTo(lineNumber, columnNumber);
        textView.CenterLine(lineNumber);
        textView.MakeVisible(lineNumber, columnNumber, lineNumber, columnNumber);
      }
      else
        textView.Select(selectionRange, true);
      return true;
    }
    /// <summary>
    /// Index 12 is the drive letter right after the 12-character host prefix, index 13 is '$', and
    /// the rest from index 14 is the path, so a share path ending in "C$\src\a.cs" becomes
    /// "C:\src\a.cs". Other strings are returned unchanged.
    /// </summary>
    private static string ConvertUncToPath(string path) {
      if (string.IsNullOrEmpty(path) || !path.StartsWith("\\\\127.0.0.1\\") || path.Length < 15)
        return path;
      return string.Format("{0}{1}{2}", path[12], Path.VolumeSeparatorChar, path.Substring(14));
    }
    private static SourceRange ParseSelection(string selectionString) {
      string[] parameters = selectionString.Split(new string[]{",", "->"}, StringSplitOptions.RemoveEmptyEntries);
      if(parameters == null || parameters.Length != 4)
        return SourceRange.Empty;
      int startLine, startIndex, endLine, endIndex;
      if(!int.TryParse(parameters[0], out startLine) ||
         !int.TryParse(parameters[1], out startIndex) ||
         !int.TryParse(parameters[2], out endLine) ||
         !int.TryParse(parameters[3], out endIndex) )
        return SourceRange.Empty;
      return new SourceRange(startLine, startIndex, endLine, endIndex);
    }
    private void NavigateToElement(IElement element, bool doSelection) {
      if (element == null)
        return;
      // Failures are logged and not rethrown.
      try {
        if (element.InReferencedAssembly) {
          if (CodeRush.Decompiler.UseInNavigation)
            CodeRush.Decompiler.NavigateToElement(element);
          else {
            CodeRush.Command.Execute("View.ObjectBrowserSearch", element.FullName);
            CodeRush.Command.Execute("View.ObjectBrowserFilterToType");
          }
        }
        else
          CodeRush.Navigation.Navigate(element, doSelection);
      }
      catch (Exception ex) {
        MessagesLog.SendException(ex);
      }
    }
    private void ShowPopupWithNavigationTargets(IEnumerable<IElement> navigationTargets) {
      Point location = Cursor.Position;
      location.Offset(0, Cursor.Current.Size.Height - INT_CursorHeightAdjust);      
      // The handlers are attached after the popup is shown.
      _PopupMenu = NavigationPopupMenu.CreateInstance(location, navigationTargets);
      _PopupMenu.ShowPopup(location);
      _PopupMenu.MenuClosed += Menu_MenuClosed;
      _PopupMenu.ElementAccepted += Menu_ElementAccepted;
    }
    private void Menu_ElementAccepted(object sender, ElementEventArgs ea) {
      IElement selectedElement = ea.Element;
      if (selectedElement != null)
        NavigateToElement(selectedElement, false);
    }
    void Menu_MenuClosed(object sender, EventArgs e) {
      // Hiding is deferred through BeginInvoke, so the menu is unhooked and hidden after its close
      // event finishes rather than during it.
      if (_PopupMenu != null)
        _PopupMenu.BeginInvoke(new MethodInvoker(HideMenuWindow));
    }
    /// <summary>
    /// Unsubscribes both handlers before dropping the reference, so the closed menu no longer calls
    /// back into this navigator.
    /// </summary>
    private void HideMenuWindow() {
      if(_PopupMenu == null)
        return;
      _PopupMenu.MenuClosed -= Menu_MenuClosed;
      _PopupMenu.ElementAccepted -= Menu_ElementAccepted;
      _PopupMenu.Hide();
      _PopupMenu = null;
    }
  }
}

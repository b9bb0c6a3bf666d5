/*
 * Manages Visual Studio debugger breakpoints through the DTE automation model, reached via the
 * imported VS services, and uses the active text document when no file is given. Public insert and
 * toggle calls fill in defaults and pass everything to one of two InsertCore overloads. Each
 * overload adds the breakpoint and then applies tracepoint, filter, tag and message settings to
 * every breakpoint the debugger created. Line and column arguments are zero-based here and are
 * shifted to the debugger's one-based numbering. DisableAllBreakpoints and EnableBreakpoints work
 * as a pair: the second uses the locations returned by the first to re-enable only those
 * breakpoints.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Platform.Breakpoints;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using EnvDTE;
using EnvDTE80;

namespace DevExpress.CodeRush.VisualStudio.Breakpoints {
  [Export(typeof(IBreakpointServices))]
  class BreakpointServices : IBreakpointServices {
    [Import]
    internal ITextDocumentServices DocumentService { get; set; }

    [Import]
    internal IVsServices VsService { get; set; }

    public Breakpoint2 Get(string fileName, int lineNumber) {
      foreach (Breakpoint2 bp in VsService.DTE.Debugger.Breakpoints) {
        if (string.Compare(bp.File, fileName, true) == 0 && bp.FileLine == lineNumber + 1)
          return bp;
      }
      return null;
    }

    public void InsertTracepoint(
      string message,
      int line,
      int column,
      string fileName = "",
      string filter = "",
      string condition = "",
      ConditionType conditionType = ConditionType.ConditionIsTrue,
      int hitCount = 0,
      HitCountType hitCountType = HitCountType.None,
      string tag = "") {

      // A null or empty fileName means the active editor document.
      if(string.IsNullOrEmpty(fileName))
        fileName = DocumentService.ActiveTextDocument.FilePath;

      // Passing breakWhenHit false makes this a tracepoint, which logs message instead of stopping
      // execution.
      InsertCore(fileName, line, column, false, message, filter, condition, conditionType, hitCount, hitCountType, tag);
    }

    public void InsertBreakpoint(
      int line,
      int column,
      string fileName = "",
      string filter = "",
      string condition = "",
      ConditionType conditionType = ConditionType.ConditionIsTrue,
      int hitCount = 0,
      HitCountType hitCountType = HitCountType.None,
      string tag = "") {

      if(string.IsNullOrEmpty(fileName))
        fileName = DocumentService.ActiveTextDocument.FilePath;

      // Ordinary breakpoints stop execution and carry no message.
      InsertCore(fileName, line, column, true, string.Empty, filter, condition, conditionType, hitCount, hitCountType, tag);
    }

    public void InsertTracepoint(
         string message,
      string functionName,
      string filter = "",
      string condition = "",
      ConditionType conditionType = ConditionType.ConditionIsTrue,
      int hitCount = 0,
      HitCountType hitCountType = HitCountType.None,
      string tag = "") {

      // Function breakpoints are located by the debugger from the name alone, so no file or line
      // is passed.
      InsertCore(functionName, false, message, filter, condition, conditionType, hitCount, hitCountType, tag);
    }

    public void InsertBreakpoint(
      string functionName,
      string filter = "",
      string condition = "",
      ConditionType conditionType = ConditionType.ConditionIsTrue,
      int hitCount = 0,
      HitCountType hitCountType = HitCountType.None,
      string tag = "") {

      InsertCore(functionName, true, string.Empty, filter, condition, conditionType, hitCount, hitCountType, tag);
    }

    /// <summary>
    /// Deletes every breakpoint whose Tag equals tag exactly, using an ordinal, case-sensitive
    /// comparison.
    /// </summary>
    public void DeleteAllTagged(string tag) {
      // Null-conditional access means a missing service, DTE or debugger is logged instead of
      // raising an exception.
      EnvDTE.Breakpoints breakpoints = VsService?.DTE?.Debugger?.Breakpoints;
      if(breakpoints == null) {
        Log.SendErrorWithStackTrace("Cannot read breakpoints.");
        return;
      }

      foreach(Breakpoint breakpoint in breakpoints) {
        if(breakpoint == null)
          Log.SendErrorWithStackTrace("Detected null breakpoint.");
        else if(breakpoint.Tag == tag)
          breakpoint.Delete();
      }
    }

    /// <summary>
    /// Removes the breakpoint on the given zero-based line if one exists; otherwise creates one
    /// with the given settings. With breakWhenHit false and a message, the new breakpoint is a
    /// tracepoint.
    /// </summary>
    public void Toggle(
      int lineNumber,
      int column = 0,
      string fileName = "",
      string filter = "",
      string condition = "",
      ConditionType conditionType = ConditionType.ConditionIsTrue,
      int hitCount = 0,
      HitCountType hitCountType = HitCountType.None,
      bool breakWhenHit = true,
      string message = "",
      string tag = "") {

      if (string.IsNullOrEmpty(fileName))
        fileName = DocumentService.ActiveTextDocument.FilePath;

      // Only file and line identify an existing breakpoint, so deletion ignores column and every
      // other argument.
      var breakpoint = Get(fileName, lineNumber);
      if (breakpoint != null) {
        breakpoint.Delete();
        return;
      }
      InsertCore(fileName, lineNumber, column, breakWhenHit, message, filter, condition, conditionType, hitCount, hitCountType, tag);
    }

    /// <summary>
    /// Adds a breakpoint by function name. The debugger returns a collection, so the settings are
    /// applied to each breakpoint it created.
    /// </summary>
    private void InsertCore(
      string functionName,
      bool breakWhenHit,
      string message,
      string filter,
      string condition,
      ConditionType conditionType,
      int hitCount,
      HitCountType hitCountType,
      string tag) {
      try {
        // The enum casts rely on ConditionType and HitCountType having the same numeric values as
        // the DTE enums. Line and column are fixed at 1 because the location is given by the
        // function.
        var breakpoints = VsService.DTE.Debugger.Breakpoints.Add(
        functionName,
        "",
        1,
        1,
        condition,
        (dbgBreakpointConditionType)conditionType,
        "",
        "",
        1,
        "",
        hitCount,
        (dbgHitCountType)hitCountType);

        foreach (Breakpoint2 breakpoint in breakpoints) {
          // BreakWhenHit is set only when false, which leaves the debugger's own value for normal
          // breakpoints.
          if (breakWhenHit == false)
            breakpoint.BreakWhenHit = breakWhenHit;

          // Empty strings mean "not set", so the debugger's defaults stay in place.
          if (!string.IsNullOrEmpty(filter))
            breakpoint.FilterBy = filter;

          if (!string.IsNullOrEmpty(tag))
            breakpoint.Tag = tag;

          if (!string.IsNullOrEmpty(message))
            breakpoint.Message = message;
        }
      } catch(System.Exception ex) {
        // Failures are logged and swallowed, so callers get no sign that nothing was added.
        Log.SendException(ex);
      }
    }

    private void InsertCore(
      string fileName,
      int line,
      int column,
      bool breakWhenHit,
      string message,
      string filter,
      string condition,
      ConditionType conditionType,
      int hitCount,
      HitCountType hitCountType,
      string tag) {
      try {
        var breakpoints = VsService.DTE.Debugger.Breakpoints.Add(
        "",
        fileName,
        line + 1,
        column + 1,
        condition,
        (dbgBreakpointConditionType)conditionType,
        "",
        "",
        1,
        "",
        hitCount,
        (dbgHitCountType)hitCountType);

        // These are the same settings the function overload applies; keep both overloads in step
        // when changing either.
        foreach (Breakpoint2 breakpoint in breakpoints) {
          if (breakWhenHit == false)
            breakpoint.BreakWhenHit = breakWhenHit;

          if (!string.IsNullOrEmpty(filter))
            breakpoint.FilterBy = filter;

          if (!string.IsNullOrEmpty(tag))
            breakpoint.Tag = tag;

          if (!string.IsNullOrEmpty(message))
            breakpoint.Message = message;
        }
      } catch (System.Exception ex) {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Disables each enabled breakpoint and returns only their locations. Breakpoints that were
    /// already disabled are therefore not turned back on by EnableBreakpoints.
    /// </summary>
    public IEnumerable<BreakpointLocation> DisableAllBreakpoints() {
      var breakpoints = VsService.DTE.Debugger.Breakpoints;
      var results = new List<BreakpointLocation>();
      foreach(Breakpoint2 breakpoint in breakpoints) {
        if(breakpoint.Enabled) {
          results.Add(CreateLocation(breakpoint));
          breakpoint.Enabled = false;
        }
      }
      return results;
    }

    /// <summary>
    /// Re-enables each current breakpoint that matches any of the given locations. The cost grows
    /// with the number of breakpoints times the number of locations.
    /// </summary>
    public void EnableBreakpoints(IEnumerable<BreakpointLocation> breakpointLocations) {
      var breakpoints = VsService.DTE.Debugger.Breakpoints;
      foreach (Breakpoint2 breakpoint in breakpoints) {
        if (breakpointLocations.Any(l => IsBreakpointInLocation(breakpoint, l)))
          breakpoint.Enabled = true;
      }
    }

    /// <summary>
    /// A breakpoint matches only when file, line, column, function name, both function offsets and
    /// location type all agree exactly. File is compared case-sensitively here, unlike in Get.
    /// </summary>
    private bool IsBreakpointInLocation(Breakpoint2 breakpoint, BreakpointLocation location) {
      return breakpoint != null &&
        location != null &&
        location.File == breakpoint.File &&
        location.FileColumn == breakpoint.FileColumn &&
        location.FileLine == breakpoint.FileLine &&
        location.FunctionColumnOffset == breakpoint.FunctionColumnOffset &&
        location.FunctionLineOffset == breakpoint.FunctionLineOffset &&
        location.FunctionName == breakpoint.FunctionName &&
        (int)location.Type == (int)breakpoint.LocationType;
    }

    /// <summary>
    /// Captures exactly the fields IsBreakpointInLocation compares, so a round trip through
    /// DisableAllBreakpoints finds the same breakpoint again.
    /// </summary>
    private BreakpointLocation CreateLocation(Breakpoint2 breakpoint) {
      return new BreakpointLocation(
        breakpoint.File,
        breakpoint.FileColumn,
        breakpoint.FileLine,
        breakpoint.FunctionColumnOffset,
        breakpoint.FunctionLineOffset,
        breakpoint.FunctionName,
        (BreakpointLocationType)breakpoint.LocationType);
    }
  }
}

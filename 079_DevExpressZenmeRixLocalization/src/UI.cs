/*
 * Supplies the user-interface texts as static string fields, grouped into nested classes by the
 * screen or feature that shows them. Each field passes a numeric resource identifier and an
 * English fallback to Loc.GetString. Loc returns the fallback when its product check failed or the
 * lookup throws, and otherwise reads the resource entry for the current UI culture. A nested
 * class's fields are evaluated once, when that class is first accessed, so a later culture change
 * does not alter strings already read. The private constructors keep the holder classes from being
 * instantiated.
 */
namespace DevExpress.ZenmeRix.Localization {
  using DevExpress.ZenmeRix.Localization;

  /// <summary>
  /// Texts for the user interface.
  /// </summary>
  public class UI {
    public sealed class CodeDifference {
      CodeDifference(){}
      /// <summary>
      /// Both labels are resolved together the first time any member of CodeDifference is touched,
      /// because static field initializers run as part of the type's initialization.
      /// </summary>
      public static string NewLinesLabelText = Loc.GetString(136, "New Lines");
      public static string DeletedLinesLabelText = Loc.GetString(137, "Deleted Lines");
    }

    public sealed class TextReplacer {
      TextReplacer(){}
      public static string LockedFilesTitle = Loc.GetString(138, "This File is Locked");
      public static string LockedFileShortInformation = Loc.GetString(139, "This file is locked (click icon for more information)");
      public static string SourceControlTitle = Loc.GetString(140, "This file is under SourceControl");
      /// <summary>
      /// Two separately localized sentences are joined with two CRLF pairs, giving a blank line
      /// between them. Each half falls back to its English text on its own, so the message can mix
      /// a translated and an untranslated sentence.
      /// </summary>
      public static string CanNotBeCheckedOutMessage = Loc.GetString(141, "Changes will be made to the local copy and should be merged into version control at a later time.")
        + "\r\n\r\n" + Loc.GetString(143, "You may also continue to wait until unavailable documents are checked-in by team members (or otherwise become available through version control)");
      public static string CheckOutMessage = Loc.GetString(144, "This document will be checked out");
      public static string WrongLocationMessage = Loc.GetString(145, "Location of this replacement was corrupted");
      /// <summary>
      /// This is a composite format string with two slots. For example,
      /// string.Format(ProgressBarTemplate, 3, 10) gives "Target: 3 of 10" with the fallback text.
      /// </summary>
      public static string ProgressBarTemplate = Loc.GetString(190, "Target: {0} of {1}");
      #region UI Buttons
      public static string Title = Loc.GetString(146, "Replace call");

      public static string ShowNextDescription = Loc.GetString(147, "Show next call.");
      public static string ShowPreviousDescription = Loc.GetString(148, "Show previous call.");
      public static string AcceptDescription = Loc.GetString(149, "Replace this call.");
      public static string AcceptAllDescription = Loc.GetString(150, "Replace all calls.");
      public static string StopDescription = Loc.GetString(151, "Stop replace.");
      public static string SuspendDescription = Loc.GetString(152, "Suspend replace.");
      public static string ResumeDescription = Loc.GetString(153, "Resume replace.");
      #endregion
    }
    
    public sealed class ShortCutHint {
      ShortCutHint(){}
      public static string Key = Loc.GetString(188, "Key");
      public static string Behavior = Loc.GetString(189, "Behavior");
      public static string UndefinedText = Loc.GetString(191, "{undefined}");
      /// <summary>
      /// The leading and trailing spaces are part of the value, so it can be placed directly
      /// between two key names.
      /// </summary>
      public static string OrText = Loc.GetString(192, " or ");
    }

    public sealed class SCCDialogLegend {
      SCCDialogLegend(){}
      public static string CheckedRowCaption = Loc.GetString(154, "Check out");
      /// <summary>
      /// The three captions correspond to the checked, unchecked and disabled row states of the
      /// dialog legend.
      /// </summary>
      public static string UnCheckedRowCaption = Loc.GetString(155, "Leave in source control (work on local copy)");
      public static string DisabledRowCaption = Loc.GetString(156, "Unavailable (checked out to another developer)");
    }

    public sealed class ReferencesWindow {
      ReferencesWindow(){}
      public static string Title = Loc.GetString(157, "References");
      public static string StatusFindingReferences = Loc.GetString(158, "Finding references...");
      public static string StatusReplacingReferences = Loc.GetString(159, "Replacing references...");
      public static string StatusWaitingForUnavailableFiles = Loc.GetString(160, "Waiting for unavailable files...");
      public static string StatusCheckingOutLockedFiles = Loc.GetString(161, "Checking out locked files...");
      /// <summary>
      /// The plural form takes the file count in slot {0}; for example, 5 yields "(5 files)". A
      /// count of one has its own fixed text below, because this template cannot express the
      /// singular form.
      /// </summary>
      public static string FilesSoFar = Loc.GetString(162, "({0} files)");
      public static string OneFileSoFar = Loc.GetString(163, "(1 file)");
      /// <summary>
      /// Each of these four counters fills {0} with a number, so 2 becomes "2 unavailable" with the
      /// fallback text.
      /// </summary>
      public static string NumUnavailable = Loc.GetString(164, "{0} unavailable");
      public static string NumLocked = Loc.GetString(165, "{0} locked");
      public static string NumReady = Loc.GetString(166, "{0} ready");
      public static string NumChanged = Loc.GetString(167, "{0} changed");
    }

    public sealed class LinkedIdentifiers {
      LinkedIdentifiers(){}
      public static string BreakAllLinks = Loc.GetString(168, "Break all Links");
      public static string BreakThisLink = Loc.GetString(169, "Break this Link");
    }

    public sealed class SharedText {
      SharedText(){}
      public static string ReplaceCall = Loc.GetString(170, "Replace Call");
      public static string ReplaceExpressions = Loc.GetString(171, "Replace Expressions");
      public static string ReplaceReferences = Loc.GetString(172, "Replace References");
      public static string ReplaceAssignments = Loc.GetString(173, "Replace Assignments");

      /// <summary>
      /// The &lt;b&gt; tags are part of the fallback string itself. The text is therefore meant for
      /// a display that interprets this inline markup.
      /// </summary>
      public static string CommitChanges = Loc.GetString(175, "<b>Commit</b> changes.");
      public static string CancelChanges = Loc.GetString(176, "<b>Cancel</b> changes.");
      public static string CancelThisRefactoring = Loc.GetString(177, "<b>Cancel</b> this refactoring.");
      public static string MoveTargetPickerUp = Loc.GetString(178, "Move the target picker <b>up</b>.");
      public static string MoveTargetPickerDown = Loc.GetString(179, "Move the target picker <b>down</b>.");
      public static string SelectNextParameter = Loc.GetString(180, "Select the <b>next</b> parameter.");
      public static string SelectPreviousParameter = Loc.GetString(181, "Select the <b>previous</b> parameter.");

      /// <summary>
      /// Unlike the fields above, these are plain literals that never pass through Loc, so they
      /// stay the same in every culture and regardless of what Loc's product check finds.
      /// </summary>
      public static string Get = "Get";
      public static string Extracted = "Extracted";
      public static string Refactoring = "Refactoring";
      public static string Operator = "Operator";
    }
  }
}

/*
 * Shows how many times the current member appears on the call stack. The count appears as a tile
 * at the end of the member's first line, when the option for recurrent call counters is on. The
 * top stack frame is used only when its member name matches the active member and it is not an
 * anonymous method call. The frames that match it are then counted.
 */
using System.Linq;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer {
  class RecurrentCallProcessor : DebuggerContextProcessorBase {
    public override string Name => "Recurrent calls";

    public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged) {
      if (!contextChanged || stage != ProcessingStage.CurrentStatement || !DebuggerVisualizerOptions.Current.ShowRecurrentCallCounters)
        return null;
      var activeTextDocument = context.TextDocument;
      if (activeTextDocument == null)
        return null;
      Member activeMember = context.ActiveMember;
      if (activeMember == null)
        return null;
      if (context.ActiveAnonymousMethod != null)
        return null;
      var memberFrame = GetStackLineInfoFor(context.CallStack, activeMember);
      if (memberFrame == null)
        return null;
      // Frames are counted against the top frame. Fewer than two matches means no counter is
      // shown.
      var matchingFramesCount = context.CallStack.Count(frame => frame.IsSame(memberFrame, true));
      if (matchingFramesCount < 2)
        return null;
      var result = new DebugContextProcessorResult();
      result.AddElementVisualInfo(CreateCallCountInfo(activeTextDocument, activeMember, matchingFramesCount));
      return result;
    }

    ElementVisualInfo CreateCallCountInfo(TextDocument textDocument, Member member, int count) {
      return new ElementVisualInfo(new LanguageElementLocation(member), GetRecurrentCallTileIcon(textDocument, member, count), new TextClassification[0]);
    }
    IAdornmentFactory GetRecurrentCallTileIcon(TextDocument activeTextDocument, LanguageElement member, int count) {
      SourceRange lineRange = activeTextDocument.GetLineRange(member.StartLine);
      // The tile sits two to eight columns past the end of the line. If the line ends at offset
      // 40, the tile spans offsets 42 to 48 and is anchored at 48.
      SourceRange tileRange = new SourceRange(lineRange.End.Line, lineRange.End.Offset + 2, lineRange.End.Line, lineRange.End.Offset + 8);
      TileIconData iconData = new TileIconData(tileRange, tileRange.End, IconImage.Two);
      iconData.TextValue = count.ToString();
      return new DocumentTileIconFactory(tileRange, new LoopIterationPainter(), iconData);
    }

    IStackFrame GetStackLineInfoFor(ICallStack callStack, Member member) {
      if (callStack == null || callStack.FirstFrame == null || callStack.FirstFrame.StackLineInfo == null || member == null)
        return null;
      // Matching is by member name only.
      if (callStack.FirstFrame.StackLineInfo.MemberName != member.Name || callStack.FirstFrame.StackLineInfo.IsAnonymousMethodCall)
        return null;
      return callStack.FirstFrame;
    }

  }
}

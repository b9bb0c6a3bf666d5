/*
 * Creates an EpseCallUnderlineAdornment from the stored call location and node state each time
 * CreateCore is invoked, so every adornment it produces shares the same state object.
 */
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer {
  internal class EpseCallUnderlineAdornmentFactory : AdornmentFactory {

    readonly IElementLocation _EpseCallLocation;
    readonly ExpressionTreeNodeState _State;

    public EpseCallUnderlineAdornmentFactory(IElementLocation epseCallLocation, ExpressionTreeNodeState state) {
      _EpseCallLocation = epseCallLocation;
      _State = state;
    }

    protected override TextDocumentAdornment CreateCore() {
      return new EpseCallUnderlineAdornment(_EpseCallLocation, _State);
    }
  }
}

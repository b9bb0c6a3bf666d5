/*
 * Creates ExpressionValueAdornment instances from an expression result, its location, the node
 * state, the formatted value pieces and a flag for conclusive booleans. Merge does not build a new
 * factory; it folds this factory's element location into the existing factory's location when that
 * location supports merging.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer {
  internal class ExpressionValueAdornmentFactory : AdornmentFactory {
    IExpressionResult _Result;
    ValueAdornmentRect _Location;
    ExpressionTreeNodeState _State;
    IEnumerable<FormattedString> _FormattedValue;
    bool _IsConclusiveBoolean;

    /// <summary>
    /// Callers that do not pass the flag get false.
    /// </summary>
    public ExpressionValueAdornmentFactory(IExpressionResult result, ValueAdornmentRect location, ExpressionTreeNodeState state, IEnumerable<FormattedString> formattedValue)
      : this(result, location, state, formattedValue, false) {
    }

    public ExpressionValueAdornmentFactory(IExpressionResult result, ValueAdornmentRect location, ExpressionTreeNodeState state, IEnumerable<FormattedString> formattedValue, bool isConclusiveBoolean) {
      _Location = location;
      _Result = result;
      _State = state;
      _FormattedValue = formattedValue;
      _IsConclusiveBoolean = isConclusiveBoolean;
    }

    public override bool CreatesValueAdornments {
      get { return true; }
    }

    /// <summary>
    /// This mutates the existing factory's location object, not this factory. If that location does
    /// not implement IMergeableExpressionValueLocation, the call does nothing.
    /// </summary>
    public void Merge(ExpressionValueAdornmentFactory existing) {
      IMergeableExpressionValueLocation existingLocation = existing._Location.ElementLocation as IMergeableExpressionValueLocation;
      if (existingLocation == null)
        return;

      existingLocation.Merge(_Location.ElementLocation);
    }

    protected override TextDocumentAdornment CreateCore() {
      return new ExpressionValueAdornment(_Result, _Location, _State, _FormattedValue, _IsConclusiveBoolean);
    }
  }
}

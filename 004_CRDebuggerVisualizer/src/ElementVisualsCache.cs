/*
 * Holds visual state per debug scope: a dictionary maps each scope to a FrameVisualsInfo, and one
 * expression-visualizer visual is kept apart from any scope. Reads with a null or unknown scope
 * return null or false and add nothing, while writes and both adornment calculations create the
 * scope's entry on first use and then delegate to it. Nothing in this class removes a dictionary
 * entry; clearing only stores null in it.
 */
using System.Collections.Generic;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace CR_DebuggerVisualizer
{
	internal class ElementVisualsCache
	{
		private ElementVisualInfo _ExpressionVisualizerVisual;
		private Dictionary<IDebugScope, FrameVisualsInfo> _Cache;
		internal ElementVisualsCache()
		{
			_Cache = new Dictionary<IDebugScope, FrameVisualsInfo>();
		}
		/// <summary>
		/// Returns null for a null scope, a scope never stored, or an entry holding no statement
		/// info.
		/// </summary>
		internal ElementVisualInfo GetPreviousNextStatementInfo(IDebugScope scope)
		{
			if(scope == null)
			{
				return null;
			}
			if(!_Cache.ContainsKey(scope))
			{
				return null;
			}
			FrameVisualsInfo scopedInfo = _Cache[scope];
			if(scopedInfo == null)
			{
				return null;
			}
			return scopedInfo.PreviousNextStatementInfo;
		}
		internal void SetPreviousNextStatementInfo(IDebugScope scope, ElementVisualInfo nextStatementInfo)
		{
			if(scope == null)
			{
				return;
			}
			FrameVisualsInfo scopedInfo;
			if(!_Cache.TryGetValue(scope, out scopedInfo))
			{
				scopedInfo = new FrameVisualsInfo();
				_Cache.Add(scope, scopedInfo);
			}
			scopedInfo.PreviousNextStatementInfo = nextStatementInfo;
		}
		/// <summary>
		/// Goes through the setter, so clearing a scope never seen before still adds an empty entry
		/// for it.
		/// </summary>
		internal void RemovePreviousNextStatementInfo(IDebugScope scope)
		{
			SetPreviousNextStatementInfo(scope, null);
		}
		internal bool HasPreviousNextStatementInfo(IDebugScope scope)
		{
			if(scope == null)
			{
				return false;
			}
			FrameVisualsInfo scopedInfo;
			if(!_Cache.TryGetValue(scope, out scopedInfo))
			{
				return false;
			}
			return (scopedInfo.PreviousNextStatementInfo != null);
		}
		/// <summary>
		/// Returns null only for a null scope; otherwise the result is whatever the scope's
		/// FrameVisualsInfo computes from the new visuals.
		/// </summary>
		public VisualInfoUpdate CalculateAdornmentsUpdate(IDebugScope scope, TextView view, DebuggerVisualizerOptions options, CurrentRanges ranges, bool showHiddenValueAdornments, IEnumerable<ElementVisualInfo> newVisualInfos)
		{
			if(scope == null)
			{
				return null;
			}
			FrameVisualsInfo scopedInfo;
			if(!_Cache.TryGetValue(scope, out scopedInfo))
			{
				scopedInfo = new FrameVisualsInfo();
				_Cache.Add(scope, scopedInfo);
			}
			return scopedInfo.CalculateAdornmentsUpdate(view, options, ranges, showHiddenValueAdornments, newVisualInfos);
		}
		public VisualInfoUpdate CalculateAdornmentsRemoval(IDebugScope scope, DebuggerVisualizerOptions options, bool leavingScope, SourceRange exceptRange)
		{
			if(scope == null)
			{
				return null;
			}
			FrameVisualsInfo scopedInfo;
			if(!_Cache.TryGetValue(scope, out scopedInfo))
			{
				scopedInfo = new FrameVisualsInfo();
				_Cache.Add(scope, scopedInfo);
			}
			return scopedInfo.CalculateAdornmentsRemoval(options, leavingScope, exceptRange);
		}
		internal ElementVisualInfo GetExpressionVisualizerVisual()
		{
			return _ExpressionVisualizerVisual;
		}
		/// <summary>
		/// Only one such visual is held; adding replaces the previous one.
		/// </summary>
		internal void AddExpressionVisualizerVisual(ElementVisualInfo elementVisualInfo)
		{
			_ExpressionVisualizerVisual = elementVisualInfo;
		}
		internal void RemoveExpressionVisualizerVisual()
		{
			_ExpressionVisualizerVisual = null;
		}
		/// <summary>
		/// Hands out the live dictionary, so enumerating it while a new scope is being added throws
		/// InvalidOperationException.
		/// </summary>
		internal IEnumerable<KeyValuePair<IDebugScope, FrameVisualsInfo>> Cache
		{
			get
			{
				return _Cache;
			}
		}
	}
}

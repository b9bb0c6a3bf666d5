/*
 * Contracts for element locations in text, for locations that carry an adornment model, for host
 * command events, and for named text classification.
 */
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
using System;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IElementLocation
	{
		TextSpan Span { get; }
		LinePositionSpan LineSpan { get; }
	}

	public interface IElementLocationWithModel<T> : IElementLocation
		where T : ITextRelativeAdornmentModel
	{
		/// <summary>
		/// Settable, so the model attached to a location can be replaced after the location exists.
		/// </summary>
		T Model { get; set; }
	}

	public interface IHostEvents
	{
		event EventHandler SetNextStatementExecuting;
		event EventHandler CommandCausingLeaveScopeExecuting;
		event EventHandler CommandNotCausingLeaveScopeExecuting;
		void Start();
		void Stop();
	}

	public interface ITextClassificationEngine
	{
		/// <summary>
		/// Classifications are keyed by a name plus a tracking span; Clear takes only the name.
		/// </summary>
		void Remove(string classificationName, ITrackingSpan binding);
		void Add(string classificationName, ITrackingSpan binding);
		void Clear(string classificationName);
	}
}

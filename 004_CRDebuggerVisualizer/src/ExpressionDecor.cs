/*
 * Read-only marker for a source range that holds either a text to show or a flag saying whether it
 * may be cleared. The text constructor always sets the flag to false, and the other constructor
 * stores empty text. Text returns an empty string when the field is null, as it is in a default
 * instance.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
namespace CR_DebuggerVisualizer
	{
	struct ExpressionDecor
		{
		readonly ElementLocation _Location;
		readonly string _Text;
		readonly bool _CanBeCleared;

		public ExpressionDecor(SourceRange range, bool canBeCleared)
			{
			_Location = new ElementLocation(range);
			_Text = string.Empty;
			_CanBeCleared = canBeCleared;
			}
		public ExpressionDecor(SourceRange range, string text)
			{
			_Location = new ElementLocation(range);
			_Text = text;
			_CanBeCleared = false;
			}

		public static readonly ExpressionDecor[] EmptyDecors = new ExpressionDecor[0];

		public string Text
		{
			get { return _Text ?? String.Empty; }
		}
		public IElementLocation Location
		{
			get { return _Location; }
		}
		public bool CanBeCleared
		{
			get { return _CanBeCleared; }
		}
		}
	}

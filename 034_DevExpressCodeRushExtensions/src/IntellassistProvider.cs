/*
 * Holds the data passed between the host and suggestion handlers. CaretContext records where the
 * caret sits. GetIntellassistSuggestionsEventArgs carries the text around the caret and two
 * suggestion lists that handlers fill, and SuggestionAcceptedEventArgs reports which suggestion
 * was taken and by which key. The suggestion args are built for reuse: ClearValues empties the
 * lists and text, then SetValues loads the next request's text and context.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	#region CaretContext

	public struct CaretContext
	{
		/// <summary>
		/// This is the default struct value, so all four flags are false.
		/// </summary>
		public static readonly CaretContext Empty;

		public readonly bool InComment;
		public readonly bool InString;
		public readonly bool InMethod;
		public readonly bool InClass;

		public CaretContext(CaretLocation location)
		{
			// InComment and InString are computed for the given location. InMethod and InClass
			// come from the host's current source state and do not use the location argument.
			InComment = DevExpress.CodeRush.Core.CodeRush.Language.IsComment(location);
			InString = DevExpress.CodeRush.Core.CodeRush.Language.IsString(location);
			InMethod = DevExpress.CodeRush.Core.CodeRush.Source.InsideMethodOrPropertyAccessor;
			InClass = DevExpress.CodeRush.Core.CodeRush.Source.InsideClassInterfaceOrStruct;
		}
	}
	#endregion
	#region GetIntellassistSuggestionsEventArgs

	public class GetIntellassistSuggestionsEventArgs : EventArgs
	{
		private string _ValueToMatch = String.Empty;
		private string _TextToRight = String.Empty;
		private string _TextToLeft = String.Empty;
		private bool _CaseSensitive;
		private bool _SuppressLastSuggestion;
		private CaretContext _Context;
		private IntellassistSuggestionCollection _StandardPriorityList;
		private IntellassistSuggestionCollection _HighPriorityList;

		public GetIntellassistSuggestionsEventArgs()
			: base()
		{
			_StandardPriorityList = new IntellassistSuggestionCollection();
			_HighPriorityList = new IntellassistSuggestionCollection();
			// Both lists are created before ClearValues runs, because it calls Clear on them.
			ClearValues();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearValues()
		{
			_ValueToMatch = String.Empty;
			_TextToRight = String.Empty;
			_TextToLeft = String.Empty;
			_CaseSensitive = false;
			_SuppressLastSuggestion = false;
			_StandardPriorityList.Clear();
			_HighPriorityList.Clear();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetValues(string valueToMatch, string textToLeft, string textToRight, bool caseSensitive, CaretContext context)
		{
			_ValueToMatch = valueToMatch;
			_TextToRight = textToRight;
			_TextToLeft = textToLeft;
			_CaseSensitive = caseSensitive;
			_Context = context;
		}

		public string ValueToMatch
		{
			get { return _ValueToMatch; }
		}

		public bool InComment
		{
			get { return _Context.InComment; }
		}

		public bool InString
		{
			get { return _Context.InString; }
		}

		public bool InMethod
		{
			get { return _Context.InMethod; }
		}

		public bool InClass
		{
			get { return _Context.InClass; }
		}

		public bool CaseSensitive
		{
			get { return _CaseSensitive; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool SuppressLastSuggestion
		{
			get { return _SuppressLastSuggestion; }
			set { _SuppressLastSuggestion = value; }
		}

		public string TextToRight
		{
			get { return _TextToRight; }
		}

		public string TextToLeft
		{
			get { return _TextToLeft; }
		}

		public IntellassistSuggestionCollection StandardPriorityList
		{
			get { return _StandardPriorityList; }
		}

		public IntellassistSuggestionCollection HighPriorityList
		{
			get { return _HighPriorityList; }
		}
	}
	#endregion
	#region SuggestionAcceptedEventArgs

	public class SuggestionAcceptedEventArgs : EventArgs
	{
		private IntellassistSuggestion _AcceptedSuggestion;
		private AcceptKey _AcceptKey;

		public SuggestionAcceptedEventArgs(IntellassistSuggestion acceptedSuggestion)
			: base()
		{
			_AcceptedSuggestion = acceptedSuggestion;
			// The one-argument form records the accept key as Unknown.
			_AcceptKey = AcceptKey.Unknown;
		}

		public SuggestionAcceptedEventArgs(IntellassistSuggestion acceptedSuggestion, AcceptKey acceptKey)
			: base()
		{
			_AcceptedSuggestion = acceptedSuggestion;
			_AcceptKey = acceptKey;
		}

		public IntellassistSuggestion AcceptedSuggestion
		{
			get { return _AcceptedSuggestion; }
		}

		public AcceptKey AcceptKey
		{
			get { return _AcceptKey; }
		}
	}
	#endregion
}

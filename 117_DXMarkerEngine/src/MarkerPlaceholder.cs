	/*
	 * Holds a snapshot of one marker's settings: its index, document, line and offset, life span,
	 * style, hidden flag and view position. Every value is set once in the constructor and exposed
	 * only through read-only getters, so an instance never changes after creation.
	 */
	using DevExpress.CodeRush.Core;

	namespace DX_MarkerEngine
	{
		public class MarkerPlaceholder
		{
			#region Private variables
			TextDocument _TextDocument;
			int _MarkerIndex;
			int _LifeSpan;
			int _OriginalLine;
			int _OriginalOffset;
			MarkerStyle _MarkerStyle;
			bool _Hidden;
			ViewPosition _ViewPosition;
			#endregion
			#region Constructor
			/// <summary>
			/// Line and offset are adjacent int parameters, so swapping them at a call site still
			/// compiles.
			/// </summary>
			public MarkerPlaceholder(int markerIndex, TextDocument textDocument, int originalLine, int originalOffset, int lifeSpan, MarkerStyle markerStyle, bool hidden, ViewPosition viewPosition)
			{
				_TextDocument = textDocument;
				_MarkerIndex = markerIndex;
				_LifeSpan = lifeSpan;
				_OriginalLine = originalLine;
				_OriginalOffset = originalOffset;
				_MarkerStyle = markerStyle;
				_Hidden = hidden;
				_ViewPosition = viewPosition;
			}
			#endregion

			#region Properties
			public int MarkerIndex
			{
				get
				{
					return _MarkerIndex;
				}
			}
			public int LifeSpan
			{
				get
				{
					return _LifeSpan;
				}
			}
			/// <summary>
			/// Returns the line passed to the constructor, which is never updated afterwards.
			/// </summary>
			public int Line
			{
				get
				{
					return _OriginalLine;
				}
			}
			public int Offset
			{
				get
				{
					return _OriginalOffset;
				}
			}
			public MarkerStyle MarkerStyle
			{
				get
				{
					return _MarkerStyle;
				}
			}
			public bool Hidden
			{
				get
				{
					return _Hidden;
				}
			}
			public TextDocument TextDocument
			{
				get
				{
					return _TextDocument;
				}
			}
			public ViewPosition ViewPosition
			{
				get
				{
					return _ViewPosition;
				}
			}
			#endregion
		}
	}

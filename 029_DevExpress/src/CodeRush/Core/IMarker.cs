/*
 * The contract of a marker in a text document. It gives the marker's place as line, column, offset
 * and virtual spaces, and its file and document. It also holds its style, visibility and remaining
 * lifetime, and offers invalidation and a RestorePosition that returns a TextView.
 */
namespace DevExpress.CodeRush.Core{
	public interface IMarker{
		void Invalidate();
		void Invalidate(TextDocument document);
		TextView RestorePosition();
		bool Temporal { get; }
		int LifeRemaining { get; }
		int VirtualSpaces { get; }
		int Line { get; }
		int Column { get; }
		int Offset { get; }
		string FileName { get; }
		TextDocument TextDocument { get; }
		int SecondsRemaining{get;set;}
		bool Hidden{get;set;}
		MarkerStyle Style { get; }
	}
}

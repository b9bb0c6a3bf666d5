/*
 * Callbacks for linked identifiers: one for a commit and one for general linked identifier events.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core{
  public delegate void LinkedIdentifierCommittedEventHandler(LinkedIdentifierCommittedEventArgs ea);
	public delegate void LinkedIdentifierEventHandler(LinkedIdentifierEventArgs ea);
}

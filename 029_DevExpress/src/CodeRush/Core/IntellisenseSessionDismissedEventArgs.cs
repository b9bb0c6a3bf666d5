/*
 * Snapshot of editor state when an IntelliSense session closes, filled by the constructor; only
 * subclasses can change it.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class IntellisenseSessionDismissedEventArgs : EventArgs
	{
		#region Constructors
		public IntellisenseSessionDismissedEventArgs(TextView textView, SourcePoint caret, SourceFile fileNode, LanguageElement activeElement)
			: base()
		{
			TextView = textView;
			Caret = caret;
			FileNode = fileNode;
			ActiveElement = activeElement;
		}
		#endregion

		#region Public Properties
		public TextView TextView { get; protected set; }
		public SourcePoint Caret { get; protected set; }
		/// <summary>
		/// Exposed as LanguageElement though built from a SourceFile, so SourceFile members need a
		/// cast.
		/// </summary>
		public LanguageElement FileNode { get; protected set; }
		public LanguageElement ActiveElement { get; protected set; }
		#endregion
	}
}

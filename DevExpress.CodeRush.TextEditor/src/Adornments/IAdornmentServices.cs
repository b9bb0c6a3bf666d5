using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The adornment hosts of the open documents, and the collision detectors the layers of every view use.</summary>
	public interface IAdornmentServices {
		IReadOnlyList<ICollisionDetector> CollisionDetectors { get; }
		IDocumentAdornmentHost GetAdornmentHost(ITextDocument document);
		void RemoveDocumentAdornment(DocumentAdornment adornment);
		void RemoveDocumentAdornments(string feature);
	}
}

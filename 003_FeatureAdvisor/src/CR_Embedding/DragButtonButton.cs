/*
 * Declares an embedding-change callback that receives the old and new embedding, plus enums for
 * button state and caret position.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Common;

namespace CR_Embedding {
	public delegate void EmbeddingChangedHandler(object sender, DevExpress.CodeRush.Core.Embedding oldEmbedding, DevExpress.CodeRush.Core.Embedding newEmbedding);

	public enum ButtonState { NotSelected, NotSelectedHotTrack, Selected, SelectedHotTrack };

	internal enum EmbeddingCaretPosition { Default, Start, End };
}

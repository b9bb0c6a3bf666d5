/*
 * Declares a callback given a sender and an embedding.
 */
namespace DevExpress.CodeRush.Core {
	#region EmbeddingHandler
	public delegate void EmbeddingHandler(object sender, Embedding embedding);
	#endregion
}

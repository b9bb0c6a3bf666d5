namespace DevExpress.CodeRush.Core
{
    public partial class EmbeddingCollection
    {
        /// <summary>The embedding with the name (compared without case, as IndexOf), or null.</summary>
        public Embedding this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : _Items[index];
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The embeddings of one language in menu order, with the one selected on the options page.
    /// Each embedding added reports its changes through EmbeddingChanged. In storage the section
    /// "Embeddings" holds their count, and "Embedding1".."EmbeddingN" hold them in order.
    /// </summary>
    public partial class EmbeddingCollection : IEnumerable
    {
        const string STR_Embeddings = "Embeddings";
        const string STR_Count = "Count";
        const string STR_Embedding = "Embedding";

        readonly List<Embedding> _Items = new List<Embedding>();
        int _SelectedIndex = -1;

        public event EmbeddingHandler EmbeddingChanged;

        protected internal void OnEmbeddingChanged(Embedding embedding)
        {
            EmbeddingHandler handler = EmbeddingChanged;
            if (handler != null)
                handler(this, embedding);
        }

        public static EmbeddingCollection FromStorage(DecoupledStorage storage)
        {
            EmbeddingCollection result = new EmbeddingCollection();
            int count = storage.ReadInt32(STR_Embeddings, STR_Count, 0);
            for (int i = 1; i <= count; i++)
                result.Add(Embedding.FromStorage(storage, STR_Embedding + i));
            return result;
        }

        /// <summary>
        /// Writes all embeddings, removing the sections of embeddings stored before beyond the
        /// current count.
        /// </summary>
        public void SaveToStorage(DecoupledStorage storage)
        {
            int oldCount = storage.ReadInt32(STR_Embeddings, STR_Count, 0);
            for (int i = _Items.Count + 1; i <= oldCount; i++)
                storage.EraseSection(STR_Embedding + i);
            storage.WriteInt32(STR_Embeddings, STR_Count, _Items.Count);
            for (int i = 0; i < _Items.Count; i++)
                _Items[i].SaveToStorage(storage, STR_Embedding + (i + 1));
        }

        public int Add(Embedding embedding)
        {
            Insert(_Items.Count, embedding);
            return _Items.Count - 1;
        }

        public void Insert(int index, Embedding embedding)
        {
            if (embedding == null)
                throw new ArgumentNullException("embedding");
            _Items.Insert(index, embedding);
            embedding.SetCollection(this);
        }

        public void RemoveAt(int index)
        {
            Embedding embedding = _Items[index];
            _Items.RemoveAt(index);
            embedding.SetCollection(null);
            if (_SelectedIndex >= _Items.Count)
                _SelectedIndex = _Items.Count - 1;
        }

        /// <summary>
        /// Moves the embedding at oldIndex to newIndex, keeping the others in order.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            Embedding embedding = _Items[oldIndex];
            _Items.RemoveAt(oldIndex);
            _Items.Insert(newIndex, embedding);
        }

        /// <summary>
        /// The index of the embedding with the name (compared without case), or -1.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < _Items.Count; i++)
                if (string.Compare(_Items[i].Name, name, true) == 0)
                    return i;
            return -1;
        }

        public int IndexOf(Embedding embedding)
        {
            return _Items.IndexOf(embedding);
        }

        /// <summary>
        /// name itself when no embedding has it, else name followed by the lowest number from 2 that
        /// makes it unique ("New Embedding 2").
        /// </summary>
        public string GetUniqueName(string name)
        {
            if (IndexOf(name) < 0)
                return name;
            int number = 2;
            while (IndexOf(name + " " + number) >= 0)
                number++;
            return name + " " + number;
        }

        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        public int Count
        {
            get { return _Items.Count; }
        }

        public Embedding this[int index]
        {
            get { return _Items[index]; }
        }

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set { _SelectedIndex = value; }
        }
    }
}

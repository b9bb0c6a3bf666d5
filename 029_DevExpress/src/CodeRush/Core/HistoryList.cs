using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// One entry of a HistoryList: the name it was used under and what was used.
    /// </summary>
    public class HistoryItem
    {
        readonly string _Name;
        readonly object _Value;

        public HistoryItem(string name, object value)
        {
            _Name = name;
            _Value = value;
        }

        public string Name { get { return _Name; } }
        public object Value { get { return _Value; } }

        public override string ToString()
        {
            return _Name;
        }
    }

    /// <summary>
    /// The things used most recently, newest first, each once by name (compared without case): using
    /// a name again moves it to the front with its new value.
    /// </summary>
    public class HistoryList
    {
        readonly List<HistoryItem> _Items = new List<HistoryItem>();

        int IndexOf(string name)
        {
            for (int i = 0; i < _Items.Count; i++)
                if (string.Compare(_Items[i].Name, name, true) == 0)
                    return i;
            return -1;
        }

        public void Add(string name, object value)
        {
            int index = IndexOf(name);
            if (index >= 0)
                _Items.RemoveAt(index);
            _Items.Insert(0, new HistoryItem(name, value));
        }

        public void Remove(string name)
        {
            int index = IndexOf(name);
            if (index >= 0)
                _Items.RemoveAt(index);
        }

        public void Clear()
        {
            _Items.Clear();
        }

        public int Count { get { return _Items.Count; } }

        public HistoryItem this[int index] { get { return _Items[index]; } }

        /// <summary>
        /// The entry used under name, or null when there is none.
        /// </summary>
        public HistoryItem this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : _Items[index];
            }
        }
    }
}

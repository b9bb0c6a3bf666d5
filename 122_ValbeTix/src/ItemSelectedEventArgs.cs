/*
 * Event arguments that carry a selected SearchResult. Because they derive from CancelEventArgs, a
 * handler of ItemSelectedEventHandler can read the result and set Cancel to veto the selection.
 */
using System.ComponentModel;

namespace ValbeTix
{
    public class ItemSelectedEventArgs : CancelEventArgs
    {
        private SearchResult _SearchResult;

        public ItemSelectedEventArgs(SearchResult searchResult)
            : base()
        {
            this._SearchResult = searchResult;
        }

        public SearchResult SearchResult
        {
            get { return _SearchResult; }
        }
    }

    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
}

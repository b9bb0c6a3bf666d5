/*
 * Keeps one shared record of which smart tag items were chosen and uses it to order the items
 * offered next. Sort stores each provider's current item list and orders it with a usage comparer
 * keyed by a context string built from the whole list. Track then records the chosen item both
 * under that list's context and on its own, and drops the provider's stored list. The last chosen
 * item's name is kept separately so FindLastItem can pick it out, and LoadHistory and SaveHistory
 * move both pieces of state to and from storage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
    public sealed class SmartTagHistory
    {
        #region Constants
        const string STR_History = "GlobalContextUsage";
        const string STR_LastItemName = "MostRecentlyUsedObject";
        #endregion

        #region Private Fields
        static SmartTagHistory _Instance;
        ObjectUsageHistoryWithContext _History = new ObjectUsageHistoryWithContext();
        string _LastItemName;
        /// <summary>
        /// Item lists handed to Sort, one per provider, kept until Track uses and removes them or
        /// Sort replaces them.
        /// </summary>
        Dictionary<SmartTagProviderBase, ArrayList> _Items = new Dictionary<SmartTagProviderBase, ArrayList>();
        #endregion Private Fields

        #region Public Properties
        public static SmartTagHistory Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new SmartTagHistory();
                return _Instance;
            }
        }
        #region Count
        public int Count
        {
            get { return _History.Count; }
        }
        #endregion
        #endregion Public Properties

        #region Private SmartTagHistory Constructor
        SmartTagHistory() { }
        #endregion

        #region Private Methods
        /// <summary>
        /// Maps each item to its name-plus-context string and sorts the strings, so the same set of
        /// items in any order gives the same list; returns null for a null or empty list.
        /// </summary>
        ArrayList GetContextList(ArrayList items)
        {
            if( items == null || items.Count == 0 )
                return null;

            ArrayList contextList = new ArrayList();
            

            for( int i = 0, cnt = items.Count; i < cnt; i++ )
            {
                // An element that is not an ISmartTagItem becomes null here, and the static
                // GetContext turns that into an empty string.
                string ctx = GetContext(items[ i ] as ISmartTagItem);
                contextList.Add( ctx );
            }                

            contextList.Sort( Comparer.Default );           
            return contextList;
        }
        string GetContext(ArrayList items)
        {
            if( items == null || items.Count == 0 )
                return string.Empty;

            ArrayList contextList = GetContextList( items );
            if( contextList == null )
                return string.Empty;

            StringBuilder context = new StringBuilder();

            // For sorted entries A and B the loop writes |A| then B|, giving |A|B|; only the first
            // entry gets the leading bar.
            string seperator = "|";
            for( int i = 0, cnt = contextList.Count; i < cnt; i++ )
            {
                context.AppendFormat( "{0}{1}|", seperator, contextList[ i ] );
                seperator = string.Empty;
            }                

            return context.ToString();
        }
        #endregion Private Methods

        #region Public methods
        public void LoadHistory( IDecoupledStorage storage )
        {
            _LastItemName = storage.ReadString(STR_History, STR_LastItemName);
            _History.Load(storage);
        }
        public void SaveHistory( IDecoupledStorage storage )
        {
            storage.WriteString(STR_History, STR_LastItemName, _LastItemName);
            _History.Save(storage);
        }
        /// <summary>
        /// Leaves _LastItemName in place, so FindLastItem still matches the last tracked name after
        /// clearing.
        /// </summary>
        public void Clear()
        {
            _History.Clear();
            _Items.Clear();
        }
        public ISmartTagItem[] Sort( SmartTagProviderBase provider, ISmartTagItem[] items )
        {
            // A provider's earlier list is replaced, so only its latest offered items form the
            // context Track later records against.
            if( _Items.ContainsKey( provider ) )
                _Items.Remove( provider );

            ArrayList list = new ArrayList();
            list.AddRange( items );
            _Items.Add( provider, list );

            string context = GetContext(list);
            // The comparer gets the usage history and the context of the whole offered set, so
            // ordering can depend on what was chosen from this same set before.
            list.Sort( new SmartTagUsageComparer( _History, context ) );

            return (ISmartTagItem[])list.ToArray(typeof(ISmartTagItem));
        }
        public ISmartTagItem[] Sort( SmartTagProviderBase provider, List<ContentProvider> items )
        {
            // A null list yields null rather than an empty array.
            if( items != null )
                return Sort( provider, (ISmartTagItem[])items.ToArray() );
            return null;
        }
        public void Track( ISmartTagItem item )
        {
            if( item == null )
                return;

            _LastItemName = item.Name;

            ArrayList list = null;
            SmartTagProviderBase provider = item.Provider;
            if( provider != null && _Items.ContainsKey( provider ) )
                list = _Items[ provider ];

            // Stays null when the provider has no stored list, and is empty when that list holds
            // no items; in both cases only the global use below is recorded.
            string preContext = null;
            if( list != null )
                preContext = GetContext(list);

            string context = GetContext( item );
            // Records the choice against the offered set, then counts it on its own; removing the
            // stored list afterwards means a second Track without a new Sort records no set
            // context.
            if( preContext != null && preContext.Length > 0 )
                _History.Use( preContext, context );
            _History.Use( context );

            if( list != null )
                _Items.Remove( provider );
        }
        public ISmartTagItem FindLastItem(ISmartTagItem[]  items)
        {
            if( items == null || items.Length == 0 )
                return null;
            foreach( ISmartTagItem item in items )
                if( string.Compare( _LastItemName, item.Name ) == 0 )
                    return item;
            return null;
        }
        #endregion Public Methods

        #region Public Static Methods
        public static string GetContext(ISmartTagItem item)
        {
            if( item == null )
                return string.Empty;

            // Example: name Foo with context string Bar gives FooBar; a null or empty context
            // string leaves just Foo.
            string result = item.Name;
            string ctxString = item.GetContextString();
            if( ctxString != null && ctxString.Length > 0 )
                result += ctxString;

            return result;
        }
        #endregion Public Static Methods
    }
}

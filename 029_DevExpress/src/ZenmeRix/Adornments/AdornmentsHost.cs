/*
 * Per-view registry of named adornment holders, filled by the adornment service with view holders
 * copied from the document's holders. Adornments reach holders by name, either one at a time,
 * through the four default-layer shortcuts, or as an AdornmentSet that replaces each owner's
 * earlier adornments. The host listens to each registered holder's Changed event; it forwards
 * removals to the document host's RemoveViewAdornments and passes every change on to the service's
 * Update. Most operations lock on the host itself, and because the lock is reentrant,
 * RegisterHolder and SetAdornments can call FindHolder inside it.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments
{
    public class AdornmentsHost
    {
#region Fields
        private TextView _View;
        /// <summary>
        /// Keyed by holder name; names are unique per host, and the map is null after Close.
        /// </summary>
        private Dictionary<string, IAdornmentsHolder> _AdornmentHolders;
#endregion


        public AdornmentsHost(TextView view)
        {
            _View = view;
            _AdornmentHolders = new Dictionary<string, IAdornmentsHolder>();
        }

        /// <summary>
        /// Collects the owners of the incoming adornments and strips everything those owners had
        /// already put in the holder.
        /// </summary>
        private void ClearAdornmentsByOwner(IAdornmentsHolder holder, AdornmentList adornments)
        {
            if (adornments == null)
                return;
            IEnumerable<IAdornmentOwner> owners = adornments.GetAdornmentOwners();
            if (owners == null)
                return;
            holder.RemoveAdornments(owners);
        }

        /// <summary>
        /// Replaces rather than appends. For example, if owner O had a and b in the holder and the
        /// new list holds only c from O, then a and b are removed and c is added. Adornments that
        /// are not TextViewAdornment are skipped. EndUpdate runs in finally, even when the list is
        /// null.
        /// </summary>
        private void SetAdornments(IAdornmentsHolder holder, AdornmentList adornments)
        {
            if (holder == null)
                return;
            holder.BeginUpdate();
            try
            {
                ClearAdornmentsByOwner(holder, adornments);
                if (adornments == null)
                    return;
                foreach (AdornmentBase adornment in adornments)
                {
                    TextViewAdornment editorAdornment = adornment as TextViewAdornment;
                    if (editorAdornment != null)
                    {
                        holder.AddAdornment(editorAdornment);
                    }
                }
            }
            finally
            {
                holder.EndUpdate();
            }
        }

        /// <summary>
        /// Throws ArgumentException on a name that is already registered; the Changed subscription
        /// is made only after that check passes.
        /// </summary>
        public void RegisterHolder(IAdornmentsHolder holder)
        {
            if (holder == null)
                return;
            lock (this)
            {
                string holderName = holder.Name;
                if (FindHolder(holderName) != null)
                {
                    throw new ArgumentException(string.Format("The holder with name {0} already exists", holderName));
                }
                holder.Changed += ehHolderChanged;
                _AdornmentHolders.Add(holderName, holder);
            }
        }

        /// <summary>
        /// An unknown name finds null, which the other overload ignores.
        /// </summary>
        public void UnregisterHolder(string holderName)
        {
            lock (this)
            {
                IAdornmentsHolder holder = FindHolder(holderName);
                UnregisterHolder(holder);
            }
        }

        public void UnregisterHolder(IAdornmentsHolder holder)
        {
            if (holder == null)
                return;
            lock (this)
            {
                holder.Changed -= ehHolderChanged;
                _AdornmentHolders.Remove(holder.Name);
            }
        }

        public string[] GetHolderNames()
        {
            if (_AdornmentHolders == null)
                return new string[] { };
            string[] keys = new string[_AdornmentHolders.Count];
            _AdornmentHolders.Keys.CopyTo(keys, 0);
            return keys;
        }

        public IAdornmentsHolder[] GetHolders()
        {
            if (_AdornmentHolders == null)
                return new IAdornmentsHolder[] { };
            IAdornmentsHolder[] holders = new IAdornmentsHolder[_AdornmentHolders.Count];
            _AdornmentHolders.Values.CopyTo(holders, 0);
            return holders;
        }

        /// <summary>
        /// Returns null for a name that is not registered.
        /// </summary>
        public IAdornmentsHolder FindHolder(string holderName)
        {
            lock (this)
            {
                if (!_AdornmentHolders.ContainsKey(holderName))
                    return null;
                return _AdornmentHolders[holderName];
            }
        }

        public void AddAdornments(string holderName, IEnumerable<TextViewAdornment> adornments)
        {
            if (adornments == null)
                return;
            foreach (TextViewAdornment adornment in adornments)
            {
                AddAdornment(holderName, adornment);
            }
        }

        /// <summary>
        /// The four shortcuts target layers the adornment service registers by default; an
        /// adornment sent to a layer this host lacks is dropped.
        /// </summary>
        public void AddAdornment(TextViewAdornment adornment)
        {
            AddAdornment("CR_Editor", adornment);
        }
        public void AddForegroundAdornment(TextViewAdornment adornment)
        {
            AddAdornment("CR_EditorForeground", adornment);
        }
        public void AddBackgroundAdornment(TextViewAdornment adornment)
        {
            AddAdornment("CR_EditorBackground", adornment);
        }
        public void AddOutliningAdornment(TextViewAdornment adornment)
        {        
            AddAdornment("CR_Outlining", adornment);
        }

        /// <summary>
        /// An empty name, a null adornment or an unregistered holder each make this a silent no-op.
        /// </summary>
        public void AddAdornment(string holderName, TextViewAdornment adornment)
        {
            if (string.IsNullOrEmpty(holderName) || adornment == null)
                return;
            IAdornmentsHolder holder = FindHolder(holderName);
            if (holder == null)
                return;
            holder.AddAdornment(adornment);
        }


        public void RemoveAdornments(IEnumerable<TextViewAdornment> adornments)
        {
            if (adornments == null)
                return;
            foreach (TextViewAdornment adornment in adornments)
            {
                RemoveAdornment(adornment);
            }
        }
    
        /// <summary>
        /// The host does not record which holder has an adornment, so every holder is asked to
        /// remove it.
        /// </summary>
        public void RemoveAdornment(TextViewAdornment adornment)
        {
            if (adornment == null)
                return;
            lock (this)
            {
                foreach (IAdornmentsHolder holder in _AdornmentHolders.Values)
                {
                    holder.RemoveAdornment(adornment);
                }
            }
        }

        /// <summary>
        /// Holder names in the set that have no matching holder here are skipped without error.
        /// </summary>
        public void SetAdornments(AdornmentSet adornments)
        {
            if (adornments == null)
                return;
            lock (this)
            {
                foreach (string holderName in adornments.Holders)
                {
                    IAdornmentsHolder holder = FindHolder(holderName);
                    if (holder != null)
                        SetAdornments(holder, adornments[holderName]);
                }
            }
        }

        /// <summary>
        /// Clears each holder before dropping the map. Afterwards GetHolders and GetHolderNames
        /// return empty arrays, and View is null, which stops removals from being forwarded to the
        /// document.
        /// </summary>
        public void Close()
        {
            _View = null;
            if (_AdornmentHolders != null)
            {
                IAdornmentsHolder[] holders = GetHolders();
                foreach (IAdornmentsHolder holder in holders)
                    holder.Clear();
                _AdornmentHolders.Clear();
                _AdornmentHolders = null;
            }
        }

        /// <summary>
        /// Fans out to every holder over a snapshot array taken under the lock; EndUpdate and
        /// ResetUpdate do the same.
        /// </summary>
        public void BeginUpdate()
        {
            lock (this)
            {
                IAdornmentsHolder[] holders = GetHolders();
                foreach (IAdornmentsHolder holder in holders)
                    holder.BeginUpdate();
            }
        }

        public void EndUpdate()
        {
            lock (this)
            {
                IAdornmentsHolder[] holders = GetHolders();
                foreach (IAdornmentsHolder holder in holders)
                    holder.EndUpdate();
            }
        }
        public void ResetUpdate()
        {
            lock (this)
            {
                IAdornmentsHolder[] holders = GetHolders();
                foreach (IAdornmentsHolder holder in holders)
                    holder.ResetUpdate();
            }
        }
        private void RemoveFromDocumentAdornments(string holderName, IEnumerable<TextViewAdornment> adornments)
        {
            TextView view = this.View;
            if (view == null || view.TextDocument == null)
                return;
            TextDocument document = view.TextDocument;
            DocumentAdornmentsHost host = document.GetAdornmentsHost();
            if (host == null)
                return;
            host.RemoveViewAdornments(holderName, adornments);
        }

        /// <summary>
        /// Removed items are also taken out of the document host under this holder's name before
        /// the holder is handed to the service's Update.
        /// </summary>
        private void ehHolderChanged(object sender, NamedDataDictionaryChangedEventArgs<TextViewAdornment> args)
        {
            IAdornmentsHolder holder = sender as IAdornmentsHolder;
            if (holder != null)
            {
                RemoveFromDocumentAdornments(holder.Name, args.RemovedItems);
            }
            DevExpress.CodeRush.Core.CodeRush.Adornments.Update(holder);
        }
        public TextView View
        {
            get
            {
                return _View;
            }
        }
    }
}

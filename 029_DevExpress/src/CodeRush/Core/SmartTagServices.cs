/*
 * Routes smart-tag requests from CodeRush code to a single static ISmartTagEngine, loading it on
 * demand; each forwarding call checks for a null engine and then does nothing or returns an empty
 * value. The providers are the plug-in extensions registered under the "SmartTags" name, and items
 * are found by backslash-separated paths starting with a provider name. Two SmartTagContext
 * objects, a general one and one for code fixes, are updated by callers and cleared whenever a
 * document closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraBars;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core {
    public class SmartTagServices : Service, ISmartTagEngine {
        public const string ExtensionName = "SmartTags";
        /// <summary>
        /// Static, so every instance shares one engine.
        /// </summary>
        private static ISmartTagEngine _Engine;
        private SmartTagContext _Context;
        private SmartTagContext _CodeFixContext;
        private SmartTagManagerRegistry _Managers = new SmartTagManagerRegistry();

        internal SmartTagServices() {
            _Context = new SmartTagContext();
            _CodeFixContext = new SmartTagContext();
        }

        protected internal override void InitializeService(InitializeCause cause) {
            SubscribeEvents();
        }

        protected internal override void FinalizeService(FinalizeCause cause) {
            UnsubscribeEvents();
        }

        /// <summary>
        /// While no engine is set, each read demands the "SmartTags" service again and returns
        /// whatever _Engine holds afterwards, which may still be null. The setter allows clearing
        /// with null but throws on replacing one engine with another.
        /// </summary>
        static public ISmartTagEngine Engine {
            get {
                if (_Engine == null) {
                    DemandResult result = CodeRush.LoaderEngine.DemandService(ExtensionName);
                    if (result.HasFlag(DemandResult.Denied))
                        Diagnostics.Core.Log.SendError("Attempt to demand SmartTagEngine has failed.");
                }
                return _Engine;
            }
            set {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("SmartTagServices.Engine is already set.");
                _Engine = value;
            }
        }

        protected internal override string Name {
            get { return ExtensionName; }
        }

        /// <summary>
        /// Removal works because a new delegate for the same instance method compares equal to the
        /// one added.
        /// </summary>
        void SubscribeEvents() {
            EventNexus.DocumentClosing += new DocumentEventHandler(EventNexus_DocumentClosing);
        }


        void UnsubscribeEvents() {
            EventNexus.DocumentClosing -= new DocumentEventHandler(EventNexus_DocumentClosing);
        }

        /// <summary>
        /// Any closing document clears both contexts, not only the document they were built from.
        /// </summary>
        void EventNexus_DocumentClosing(DocumentEventArgs ea) {
            _Context.Clear();
            _CodeFixContext.Clear();
        }

        /// <summary>
        /// A null provider becomes an empty array, so the engine never receives null.
        /// </summary>
        SmartTagProviderBase[] GetProvidersArray(SmartTagProviderBase provider) {
            if (provider == null)
                return new SmartTagProviderBase[] { };
            return new SmartTagProviderBase[] { provider };
        }

        /// <summary>
        /// Shows the tag for every provider whose IsAvailable returns true at this moment.
        /// </summary>
        public void ShowSmartTag() {
            ShowSmartTag(AvailableProviders);
        }

        public void ShowSmartTag(SmartTagProviderBase provider) {
            ShowSmartTag(GetProvidersArray(provider));
        }

        public void ShowSmartTag(SmartTagProviderBase[] providers) {
            if (Engine != null)
                Engine.ShowSmartTag(providers);
        }

        public void HideSmartTag() {
            if (Engine != null)
                Engine.HideSmartTag();
        }

        public Point GetPopupMenuPoint() {
            return Engine != null ? Engine.GetPopupMenuPoint() : Point.Empty;
        }

        public Point GetBigHintLocation() {
            return Engine != null ? Engine.GetBigHintLocation() : Point.Empty;
        }

        public void ShowPopupMenu(Point location, SmartTagProviderBase provider) {
            ShowPopupMenu(location, provider, false);
        }
        public void ShowPopupMenu(Point location, SmartTagProviderBase provider, bool showNotification) {
            ShowPopupMenu(location, GetProvidersArray(provider), showNotification);
        }
        public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers) {
            ShowPopupMenu(location, providers, false);
        }
        /// <summary>
        /// Key handling defaults to on for all public overloads.
        /// </summary>
        public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool showNotification) {
            ShowPopupMenu(location, providers, true, showNotification);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool handleKeys, bool showNotification) {
            if (Engine != null)
                Engine.ShowPopupMenu(location, providers, handleKeys, showNotification);
        }

        public void HidePopupMenu() {
            if (Engine != null)
                Engine.HidePopupMenu();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClosePopupMenu() {
            if (Engine != null)
                Engine.ClosePopupMenu();
        }

        /// <summary>
        /// Exact, case-sensitive match on ProviderName; the first match wins, and the provider list
        /// is rebuilt on every call.
        /// </summary>
        public SmartTagProviderBase Get(string name) {
            foreach (SmartTagProviderBase provider in Providers)
                if (provider.ProviderName == name)
                    return provider;
            return null;
        }

        /// <summary>
        /// Example: "Refactor\Extract\Method" finds provider "Refactor", its top-level item
        /// "Extract", then that item's submenu item "Method". A path holding only a provider name
        /// returns null because the loop never runs, and any missing segment also returns null.
        /// </summary>
        public ISmartTagItem GetSmartTagItem(string path) {
            if (path == null || path.Length == 0)
                return null;
            string[] parts = path.Split('\\');
            if (parts == null || parts.Length == 0)
                return null;

            SmartTagProviderBase provider = Get(parts[0]);
            if (provider == null)
                return null;

            ISmartTagItem result = null;
            ISmartTagItem item = null;

            for (int i = 1; i < parts.Length; i++) {
                string name = parts[i];
                if (item == null)
                    item = provider.GetItem(name);
                else
                    item = item.GetSubMenuItem(name);
                if (item == null)
                    return null;
                result = item;
            }
            return result;
        }

        public void UpdateContext() {
            _Context.Update();
        }

        public void UpdateCodeFixContext(SourcePoint caretPosition) {
            UpdateCodeFixContext(caretPosition, SourceRange.Empty);
        }

        public void UpdateCodeFixContext(SourcePoint caretPosition, SourceRange selectionRange) {
            UpdateCodeFixContext(null, caretPosition, selectionRange);
        }
        /// <summary>
        /// The two shorter overloads pass an empty selection and a null text view.
        /// </summary>
        public void UpdateCodeFixContext(TextView textView, SourcePoint caretPosition, SourceRange selectionRange) {
            _CodeFixContext.Update(textView, caretPosition, selectionRange);
        }

        public void RegisterManagerProvider(string type, ISmartTagManagerProvider provider) {
            _Managers.Register(type, provider);
        }
        public ISmartTagManager CreateManager(string type) {
            return _Managers.CreateManager(type);
        }

        #region Properties

        public DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu GetContentProvidersPopupMenu() {
            return Engine != null ? Engine.GetContentProvidersPopupMenu() : null;
        }

        public SmartTagContext Context {
            get { return _Context; }
        }

        public SmartTagContext CodeFixContext {
            get { return _CodeFixContext; }
        }

        /// <summary>
        /// A new array on each read, in Providers order, with only the providers available at that
        /// moment.
        /// </summary>
        public SmartTagProviderBase[] AvailableProviders {
            get {
                ArrayList list = new ArrayList();
                foreach (SmartTagProviderBase provider in Providers) {
                    if (provider.IsAvailable())
                        list.Add(provider);
                }
                return (SmartTagProviderBase[])list.ToArray(typeof(SmartTagProviderBase));
            }
        }

        public bool IsSmartTagVisible {
            get { return Engine != null ? Engine.IsSmartTagVisible : false; }
        }

        /// <summary>
        /// Copies the registered extensions into a typed array; Array.CopyTo throws if any
        /// extension registered under this name is not a SmartTagProviderBase.
        /// </summary>
        public SmartTagProviderBase[] Providers {
            get {
                PlugInExtension[] extensions = CodeRush.PlugInExtensions[ExtensionName];
                SmartTagProviderBase[] result = new SmartTagProviderBase[extensions.Length];
                extensions.CopyTo(result, 0);
                return result;
            }
        }

        public bool IsPopupMenuVisible {
            get { return Engine != null ? Engine.IsPopupMenuVisible : false; }
        }

        #endregion
    }
}

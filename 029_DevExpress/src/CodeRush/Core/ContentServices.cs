using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The content providers (refactorings, code providers, fixes) as plug-ins reach them through
    /// CodeRush.Content: the registered providers, the ones available where the caret is, the fixes
    /// for a code issue, and the availability checks the content engine (RegisterContentEngine)
    /// answers for a provider at an element. Between BeginUpdate and EndUpdate each provider checks
    /// its availability once; EndUpdate forgets the cached answers.
    /// </summary>
    public partial class ContentServices : Service
    {
        public const string ContentExtensionName = "Content";

        static IContentService _Engine;
        readonly List<ContentProvider> _CheckedProviders = new List<ContentProvider>();
        int _UpdateCount;
        ContentProvider _LastExecutedProvider;

        public ContentServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Content; }
        }

        internal static IContentService Engine
        {
            get { return _Engine; }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("ContentServices.Engine is already set.");
                _Engine = value;
            }
        }

        #region Updating
        public void BeginUpdate()
        {
            _UpdateCount++;
        }

        /// <summary>
        /// Ends one BeginUpdate; the outermost one clears the availability the providers cached
        /// during the update.
        /// </summary>
        public void EndUpdate()
        {
            if (_UpdateCount == 0)
                return;
            _UpdateCount--;
            if (_UpdateCount == 0)
                ClearCheckedProviders();
        }

        /// <summary>
        /// Leaves any update at once, as after an update that a failure left open.
        /// </summary>
        public void ResetIsUpdating()
        {
            _UpdateCount = 0;
            ClearCheckedProviders();
        }

        /// <summary>
        /// Remembers a provider that cached its availability during the current update.
        /// </summary>
        public void AddCheckedProvider(ContentProvider provider)
        {
            if (provider != null && !_CheckedProviders.Contains(provider))
                _CheckedProviders.Add(provider);
        }

        void ClearCheckedProviders()
        {
            foreach (ContentProvider provider in _CheckedProviders)
                provider.ClearCheckedAvailability();
            _CheckedProviders.Clear();
        }

        public bool IsUpdating
        {
            get { return _UpdateCount > 0; }
        }
        #endregion

        #region Providers
        /// <summary>
        /// The content providers of every kind: each kind (refactorings, code providers, navigation,
        /// contracts, plain content providers) registers under its own extension category.
        /// </summary>
        public virtual IEnumerable<ContentProvider> Providers
        {
            get
            {
                string[] categories = { Name, RefactoringServices.ExtensionName, CodeModServices.ExtensionName, NavigationServices.ExtensionName, ContractServices.ExtensionName };
                foreach (string category in categories)
                {
                    PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions[category];
                    if (plugInExtensions == null)
                        continue;
                    foreach (PlugInExtension extension in plugInExtensions)
                    {
                        ContentProvider provider = extension as ContentProvider;
                        if (provider != null)
                            yield return provider;
                    }
                }
            }
        }

        /// <summary>
        /// The registered provider with the name, or null.
        /// </summary>
        public ContentProvider Get(string providerName)
        {
            foreach (ContentProvider provider in Providers)
                if (provider.ProviderName == providerName)
                    return provider;
            return null;
        }

        /// <summary>
        /// The providers that can fix the code issue with the message.
        /// </summary>
        public IEnumerable<ContentProvider> GetFixesForIssue(string issueMessage)
        {
            List<ContentProvider> result = new List<ContentProvider>();
            foreach (ContentProvider provider in Providers)
                if (provider.CanSolveIssue(issueMessage))
                    result.Add(provider);
            return result;
        }

        static bool CheckAvailability(ContentProvider provider)
        {
            try
            {
                return provider.GetAvailability() != RefactoringAvailability.NotAvailable;
            }
            catch (Exception ex)
            {
                LogBase<Log>.SendException(string.Format("{0} Availability failed!", provider.ProviderName), ex);
                return false;
            }
        }

        delegate bool AvailabilityCheck(ContentProvider provider);

        /// <summary>
        /// Checks a provider off the UI thread: one that supports async mode is asked right here, any
        /// other on the UI thread.
        /// </summary>
        static bool CheckAvailabilityAsync(ContentProvider provider)
        {
            if (provider.SupportsAsyncMode)
                return CheckAvailability(provider);
            return (bool)SynchronizationManager.Invoke(new AvailabilityCheck(CheckAvailability), new object[] { provider });
        }

        /// <summary>
        /// The registered providers available where the caret is. The smart tag asks with forSmartTag
        /// set and content providers answer it the same way.
        /// </summary>
        protected IEnumerable<ContentProvider> GetAvailableContentProviders(bool forSmartTag)
        {
            return GetAvailableContentProviders(Providers, forSmartTag, null);
        }

        /// <summary>
        /// The providers of the list that are available, checked one after the other; with ea given,
        /// the check runs off the UI thread and stops as soon as ea tells it was aborted.
        /// </summary>
        protected IEnumerable<ContentProvider> GetAvailableContentProviders(IEnumerable<ContentProvider> providers, bool forSmartTag, AsyncAvailabilityEventArgs ea)
        {
            if (providers == null)
                yield break;
            foreach (ContentProvider provider in providers)
            {
                if (provider == null)
                    continue;
                if (ea != null && ea.IsAborted)
                    yield break;
                if (ea == null ? CheckAvailability(provider) : CheckAvailabilityAsync(provider))
                    yield return provider;
            }
        }

        public virtual bool CanShowSmartTag
        {
            get
            {
                foreach (ContentProvider provider in GetAvailableContentProviders(true))
                    return true;
                return false;
            }
        }

        public ContentProvider[] AvailableProviders
        {
            get { return new List<ContentProvider>(GetAvailableContentProviders(false)).ToArray(); }
        }

        /// <summary>
        /// The providers available where the caret is, after the active document is parsed when its
        /// text changed since the last parse.
        /// </summary>
        public ContentProvider[] GetAvailableContentProvidersAfterParse()
        {
            CodeRush.Source.ParseIfTextChanged();
            return AvailableProviders;
        }

        public ContentProvider LastExecutedProvider
        {
            get { return _LastExecutedProvider; }
            set { _LastExecutedProvider = value; }
        }
        #endregion

        #region Availability at an element
        /// <summary>
        /// Whether the content engine finds the provider with the name available at the element,
        /// optionally counting only places where its code issue is reported; false with no engine.
        /// </summary>
        public bool IsAvailable(string providerName, IElement element, bool checkIssues)
        {
            IContentService engine = Engine;
            return engine != null && engine.IsAvailable(providerName, element, checkIssues);
        }
        public bool IsAvailable(string providerName, IElement element)
        {
            return IsAvailable(providerName, element, false);
        }
        public bool IsAvailable(ContentProvider provider, IElement element)
        {
            return provider != null && IsAvailable(provider.ProviderName, element, false);
        }
        public bool IsAvailable(ContentProvider provider, IElement element, bool checkIssues)
        {
            return provider != null && IsAvailable(provider.ProviderName, element, checkIssues);
        }

        /// <summary>
        /// A code preview window of the content engine over the view; null with no engine.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICodePreviewWindowBase GetCodePreviewWindowInstance(object textView, SourcePoint point, bool moveByHalfLineUp, bool drawBottom)
        {
            IContentService engine = Engine;
            return engine == null ? null : engine.GetCodePreviewWindowInstance(textView, point, moveByHalfLineUp, drawBottom);
        }
        #endregion
    }
}

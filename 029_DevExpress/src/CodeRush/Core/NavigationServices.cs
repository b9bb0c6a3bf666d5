using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Navigation as plug-ins reach it through CodeRush.Navigation: showing an element in the
    /// editor, and the navigation providers (registered, available where the caret is, last run)
    /// with the smart tag that offers them.
    /// </summary>
    public sealed class NavigationServices : Service
    {
        public const string ExtensionName = "Navigation";

        NavigationProviderBase _LastExecutedProvider;
        SmartTagProviderBase _NavigationSmartTagProvider;

        internal NavigationServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.Navigation; }
        }

        public void Navigate(IElement element)
        {
            Navigate(element, false);
        }

        /// <summary>
        /// Opens the element's file and puts the caret at the element, or, with selectName, selects
        /// the element's name.
        /// </summary>
        public void Navigate(IElement element, bool selectName)
        {
            if (element == null || element.FirstFile == null)
                return;
            SourceRange range = element.FirstRange;
            SourceRange nameRange = element.FirstNameRange;
            if (!nameRange.IsEmpty)
                range = nameRange;
            SourceFile fileNode = element.FirstFile as SourceFile;
            if (fileNode == null)
            {
                CodeRush.File.Activate(element.FirstFile.FilePath);
                return;
            }
            CodeRush.Documents.ShowCode(fileNode, range);
            if (selectName && !nameRange.IsEmpty)
                CodeRush.Selection.SelectRange(nameRange.Start, nameRange.End);
        }

        public NavigationProviderBase Get(string providerName)
        {
            foreach (NavigationProviderBase provider in Providers)
                if (provider.ProviderName == providerName)
                    return provider;
            return null;
        }

        public NavigationProviderBase[] Providers
        {
            get
            {
                List<NavigationProviderBase> result = new List<NavigationProviderBase>();
                PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions[ExtensionName];
                if (plugInExtensions != null)
                    foreach (PlugInExtension extension in plugInExtensions)
                    {
                        NavigationProviderBase provider = extension as NavigationProviderBase;
                        if (provider != null)
                            result.Add(provider);
                    }
                return result.ToArray();
            }
        }

        static bool IsAvailable(NavigationProviderBase provider)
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

        /// <summary>
        /// The providers available where the caret is; one whose check throws is logged and left out.
        /// </summary>
        public NavigationProviderBase[] AvailableProviders
        {
            get
            {
                List<NavigationProviderBase> result = new List<NavigationProviderBase>();
                foreach (NavigationProviderBase provider in Providers)
                    if (IsAvailable(provider))
                        result.Add(provider);
                return result.ToArray();
            }
        }

        /// <summary>
        /// Whether any navigation is available where the caret is; the check stops at the first one.
        /// </summary>
        public bool CanShowSmartTag
        {
            get
            {
                foreach (NavigationProviderBase provider in Providers)
                    if (IsAvailable(provider))
                        return true;
                return false;
            }
        }

        public NavigationProviderBase LastExecutedProvider
        {
            get { return _LastExecutedProvider; }
            set { _LastExecutedProvider = value; }
        }

        public SmartTagProviderBase NavigationSmartTagProvider
        {
            get { return _NavigationSmartTagProvider; }
            set { _NavigationSmartTagProvider = value; }
        }
    }
}

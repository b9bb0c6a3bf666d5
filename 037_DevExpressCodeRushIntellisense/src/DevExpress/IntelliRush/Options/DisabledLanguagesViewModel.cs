/*
 * A view model for the options page's list of languages in which IntelliRush is turned off. Init
 * builds one item per known content type, marking the items found in the stored list. Edits are
 * made through each item's IsDisabled property. HasChanges, CollectChanges and RestoreDefaults
 * then read or reset the items.
 */
using DevExpress.Mvvm;
using Microsoft.VisualStudio.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.IntelliRush.Options
{
    public class DisabledLanguagesViewModel : ViewModelBase
    {
        IEnumerable<LanguageItemViewModel> items;

        public void Init(IEnumerable<string> disabledLanguages, IContentTypeRegistryService contentTypeRegistryService)
        {
            // A missing registry service leaves Items unchanged, and it may still be null.
            if (contentTypeRegistryService == null)
                return;
            if (disabledLanguages == null)
                disabledLanguages = new string[] { };

            List<LanguageItemViewModel> tempItems = new List<LanguageItemViewModel>();
            foreach (IContentType contentType in contentTypeRegistryService.ContentTypes)
            {
                // Keeps only content types that are not the registry's unknown type and whose type
                // name is in KnownLanguages.
                bool isKnownLanguage = contentType != contentTypeRegistryService.UnknownContentType && CodeRush.Intellisense.KnownLanguages.Contains(contentType.TypeName);
                if (!isKnownLanguage)
                    continue;
                // The match is exact and case-sensitive against the type name, not the display
                // name.
                bool isDisabled = disabledLanguages.Contains(contentType.TypeName);
                LanguageItemViewModel item = new LanguageItemViewModel(contentType.DisplayName, contentType.TypeName, isDisabled);
                tempItems.Add(item);
            }
            // Sorts by the type name, using the current culture's comparison, rather than by the
            // display name shown to the user.
            tempItems.Sort((x, y) => { return string.Compare(x.Language, y.Language); });
            Items = tempItems;
        }
        internal void CollectChanges(ObservableCollection<string> disabledLanguages)
        {
            if (Items == null)
                return;
            // Refills the given collection in place rather than replacing it. Anything subscribed
            // to that collection sees the changes.
            disabledLanguages.Clear();
            foreach (string language in GetDisabledLanguages())
                disabledLanguages.Add(language);
        }
        public IEnumerable<LanguageItemViewModel> Items
        {
            get { return items; }
            set { SetProperty(ref items, value, () => Items); }
        }

        internal List<string> GetDisabledLanguages()
        {
            // Returns null, not an empty list, when Init has not built any items.
            if (Items == null)
                return null;
            return Items.Where(x => x.IsDisabled).Select(x => x.Language).ToList();
        }
        internal bool HasChanges()
        {
            if (Items != null)
                return Items.Any(x => x.HasChanges);
            return false;
        }
        internal void RestoreDefaults()
        {
            if (Items == null)
                return;
            foreach (LanguageItemViewModel item in Items)
            {
                // Goes through the IsDisabled setter, so every item whose value actually changes
                // is flagged as changed.
                item.IsDisabled = false;
            }
        }

        public class LanguageItemViewModel : ViewModelBase
        {
            bool isDisabled;
            public LanguageItemViewModel(string displayName, string language, bool isDisabled)
            {
                this.Language = language;
                this.DisplayName = displayName;
                this.isDisabled = isDisabled;
            }
            public string Language { get; set; }
            public string DisplayName { get; set; }
            public bool IsDisabled{
                get { return isDisabled; }
                // HasChanges is raised by the callback passed to SetProperty and is never reset in
                // this class.
                set { SetProperty(ref isDisabled, value, () => IsDisabled, () => HasChanges = true); }
            }
            public bool HasChanges { get; set; }
        }
    }
}

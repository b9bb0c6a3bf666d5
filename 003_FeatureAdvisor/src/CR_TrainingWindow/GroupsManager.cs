using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using System.Xml.Serialization;

namespace CR_TrainingWindow {
    /// <summary>
    /// Keeps one Groups per language id in the caller's GroupsByLanguage, loaded lazily from the
    /// storage file templatesCategories.xml.
    /// </summary>
    public static class GroupsManager {

        private const string STR_TemplatesCategoriesFile = "templatesCategories.xml";

        public const char Delemiter = '&';

        /// <summary>
        /// Language ids whose cached groups must be reloaded; the dictionary is only used as a set,
        /// so key and value are the same id.
        /// </summary>
        private static Dictionary<string, string> languageIdForUpdate = null;

        /// <summary>
        /// Drops every pending reload request at once.
        /// </summary>
        public static void ResetIdsForUpdate() {
            ProfilingHelper.Enter();
            languageIdForUpdate = null;
            ProfilingHelper.Exit();
        }

        // Providing a language to AddLanguageIdForUpadte causes the GroupsManager to reload the groups from disk
        // on the next GetGroups call that asks for a language update
        public static void AddLanguageIdForUpadte(string languageId) {
            if (string.IsNullOrEmpty(languageId))
                return;
            if (languageIdForUpdate == null)
                languageIdForUpdate = new Dictionary<string, string>();
            if (languageIdForUpdate.ContainsKey(languageId))
                return;
            languageIdForUpdate.Add(languageId, languageId);
        }

        /// <summary>
        /// Called after a reload so that the same language is not reloaded again on the next update
        /// request.
        /// </summary>
        private static void RemoveLanguageIdForUpadte(string languageId) {
            if (string.IsNullOrEmpty(languageId) || languageIdForUpdate == null || !languageIdForUpdate.ContainsKey(languageId))
                return;
            languageIdForUpdate.Remove(languageId);
        }

        private static bool NeedUpdateLanguage(string languageId) {
            if (string.IsNullOrEmpty(languageId) || languageIdForUpdate == null)
                return false;
            return languageIdForUpdate.ContainsKey(languageId);
        }

        public static Groups GetGroups(GroupsByLanguage groupsByLanguage, string languageId) {
            return GetGroups(groupsByLanguage, languageId, false);
        }


        /// <summary>
        /// Singleton styled. Only on first call for a language initializes and reads groups data from storage file.
        /// Consists of list of child Groups. Each Group consists of list of TemplateItems. Each item in its turn may consist of one or more TemplateDataNames
        /// Each TemplateDataName may be reffered as physical CRL template. One TemplateDataName may contain some index values. So it refers to the template data items the index of which is in list. 
        /// If index list is empty all data items of the template are used
        /// </summary>
        /// <param name="languageId">Language of the CRL templates the groups belong to</param>
        //  LanguageId is the code describing the programming language that is active in CodeRush. This is used to protect against mixing
        // templates between languages
        public static Groups GetGroups(GroupsByLanguage groupsByLanguage, string languageId, bool needLanguageUpdate) {

            // The cache is keyed by languageId, so a null id cannot be looked up or stored.
            if (languageId == null || groupsByLanguage == null)
                return null;
            ProfilingHelper.Enter();
            Dictionary<string, Groups> cache = groupsByLanguage.GroupsList;
            if (cache != null && cache.ContainsKey(languageId)) {
                // A cached entry is dropped only when the caller asks for an update and the
                // language was flagged by AddLanguageIdForUpadte; otherwise the cached object is
                // returned as is.
                if (needLanguageUpdate && NeedUpdateLanguage(languageId)) {
                    cache.Remove(languageId);
                    RemoveLanguageIdForUpadte(languageId);
                }
                else {
                    ProfilingHelper.Exit();
                    return cache[languageId];
                }
            }
            // Deserialize groups from templatesCategories.xml in the storage
            Groups instance = Deserialize(languageId, OptTemplateCategories.Storage, needLanguageUpdate);
            if (instance == null) {
                // Ensure we get something even ivalid XML
                instance = new Groups();
            }
            if (cache == null) {
                cache = new Dictionary<string, Groups>();
            }
            // Cache instance
            cache.Add(languageId, instance);
            ProfilingHelper.Exit();
            return instance;
        }

        /// <summary>
        /// Saves TC dialog groups stuff of every language to storage file
        /// </summary>
        public static void Serialize(GroupsByLanguage groupsByLanguage) {
            if (groupsByLanguage == null)
                return;
            Dictionary<string, Groups> cache = groupsByLanguage.GroupsList;
            if (cache == null)
                return;

            // The loop never adds or removes keys, so enumerating while reading values is valid.
            IEnumerator<string> keys = cache.Keys.GetEnumerator();
            while (keys.MoveNext()) {
                string currLangId = keys.Current;
                if (string.IsNullOrEmpty(currLangId)) {
                    continue;
                }
                Groups instance = cache[currLangId];
                if (instance == null) {
                    continue;
                }
                DecoupledStorage storage = OptTemplateCategories.Storage;
                if (storage == null) {
                    continue;
                }
                // One shared storage is switched per language, so the same file name is saved
                // under each language id in turn.
                storage.LanguageID = currLangId;

                // Init resolves contexts against the current templates, and PrepareSerialization
                // copies each item's dictionary into the list that gets written.
                instance.Init(currLangId);
                instance.PrepareSerialization();
                storage.SaveSerializedXml(instance, STR_TemplatesCategoriesFile);
            }
        }


        /// <summary>
        /// From given storage file loads CR dialog stuff
        /// </summary>
        private static Groups Deserialize(string languageId, DecoupledStorage storage, bool needInit) {
            if (string.IsNullOrEmpty(languageId)) {
                return null;
            }
            ProfilingHelper.Enter();
            // Must be set before loading, because the file name alone does not pick out the
            // language.
            storage.LanguageID = languageId;
            Groups instance = storage.LoadSerializedXml(STR_TemplatesCategoriesFile, typeof(Groups)) as Groups;
            if (instance != null) {
                // Rebuilds the in-memory dictionaries from the deserialized lists before anything
                // queries the groups.
                instance.AfterDeserialization();
                //will init only when language update is needed
                if (needInit)
                    instance.Init(languageId);
            }
            ProfilingHelper.Exit();
            return instance;
        }
    }

}

using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    /// <summary>
    /// Caches the "Core Lists" dynamic lists of the active language as mnemonic lists.
    /// </summary>
    internal static class MnemonicService
    {
        private const string STR_CoreLists = "Core Lists";
        
        private static MnemonicLists _MnemonicsList;
        public static MnemonicLists GetMnemonicLists()
        {
            return _MnemonicsList;
        }
        #region Mnemonics

        /// <summary>
        /// Rebuilds only when nothing is cached, when the active language changed, or when the
        /// options flag asks for it. The flag is cleared before the rebuild. If no lists are found,
        /// the cache stays null and every call tries again.
        /// </summary>
        public static void SetMnemonicsIfNeeded()
        {
            if (_MnemonicsList != null && _MnemonicsList.LanguageID == CodeRush.Language.Active && !Settings.OptionsConditionForMnemonis)
                return;

            ProfilingHelper.Enter();
            _MnemonicsList = null;
            Settings.OptionsConditionForMnemonis = false;
            _MnemonicsList = ToMnemonicLists(CodeRush.DynamicLists.GetLanguageDynamicLists(STR_CoreLists, CodeRush.Language.Active));
            ProfilingHelper.Exit();
        }
        /// <summary>
        /// Every entry of every list under a variable is stored under that variable's name. Null
        /// items and variables without lists are skipped.
        /// </summary>
        private static MnemonicLists ToMnemonicLists(LanguageDynamicLists dynamicLists)
        {
            if (dynamicLists == null) 
                return null;

            MnemonicLists mnemonics = new MnemonicLists(CodeRush.Language.Active);
            ProfilingHelper.Enter();
            for (int i = 0; i < dynamicLists.Count; i++)
            {
                DynamicListVariable item = dynamicLists[i];
                if (item == null)
                    continue;

                var variableName = item.VariableName;
                var lists = item.DynamicLists;
                if (lists == null)
                    continue;

                foreach (DynamicList list in lists)
                    foreach (DynamicEntry entry in list.Entries.Values)
                        mnemonics.AddMnemonic(variableName, entry.Name, entry.ExpansionText);
            }
            ProfilingHelper.Exit();
            return mnemonics;
        }

        public static MnemonicContainerCollection GetMnemonics(string listName, MnemonicLists list)
        {
            if (list == null)
                return null;

            listName = GetClearListName(listName);
            if (!list.ContainsKey(listName))
                return null;
            return list[listName];
        }

        /// <summary>
        /// Strips trailing digits so that numbered uses share one list. "Type2" gives "Type",
        /// "Type" stays unchanged, and an all-digit name gives an empty string.
        /// </summary>
        private static string GetClearListName(string nameInTemplate)
        {
            int count = 0;
            for (int i = nameInTemplate.Length - 1; i >= 0; i--)
            {
                if (!Char.IsNumber(nameInTemplate[i]))
                    break;
                count++;
            }

            if (count != 0)
                return nameInTemplate.Remove(nameInTemplate.Length - count);
            return nameInTemplate;
        }
        #endregion
    }
}

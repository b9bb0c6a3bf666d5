/*
 * Expands an input-word template name into every concrete name that its ?list? placeholders allow.
 * AddSourceTemplate cuts off and returns the literal text before the first '?', and adds one entry
 * for the rest of the name. Then, for each distinct placeholder, it looks up the dynamic lists by
 * the placeholder name with trailing digits dropped. It replaces the contents with one clone per
 * entry per list, so the list becomes the running cross product of all placeholders. Entries
 * already in the list before a call are expanded along with the new one.
 */
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Core;

namespace CR_Templates
{
    class DynamicTemplateContentList:List<DynamicTemplateContent>
    {
        public const string STR_CoreLists = @"Core Lists";
        /// <summary>
        /// Returns null and adds nothing for a null template, a template not matched by input word,
        /// or an empty name. For "fr?Type?" it returns "fr" and starts from "?Type?"; if the lists
        /// for Type hold entries "i" and "s", the list ends with "i" and "s".
        /// </summary>
        public string AddSourceTemplate(Template template, LanguageDynamicLists languageDynamicLists)
        {
            if (template == null || template.MatchType != TemplateMatchType.InputWord)
            {
                return null;
            }

            string templateName = template.Name;
            if (string.IsNullOrEmpty(templateName))
            {
                return null;
            }

            string preffix = GetSolidPrefix(ref templateName);

            // Reads from template.Name, not the stripped templateName; it finds the same
            // placeholders because the prefix holds no '?'.
            List<string> templateListNames = GetTemplateListNames(template);

            DynamicTemplateContent first = new DynamicTemplateContent(templateName);
            Add(first);
            HashSet<string> processedListVarNames = new HashSet<string>();
            foreach (string listVarName in templateListNames)
            {
                // Skips a repeated placeholder, such as the second ?Type? in "?Type??Type?",
                // because the first expansion already replaced every occurrence of it.
                if (!processedListVarNames.Add(listVarName))
                {
                    continue;
                }

                string clearListName = GetClearListName(listVarName);
                DynamicListCollection dlc = GetDynamicLists(clearListName, languageDynamicLists);

                AddListVarName(listVarName, dlc);
            }


            return preffix;
        }

        /// <summary>
        /// Splits the name at the first '?'. The text before it is returned, and templateName is
        /// set to the rest, including that '?': "fr?Type?" gives "fr" and "?Type?". With no '?',
        /// the whole name is returned and templateName becomes empty.
        /// </summary>
        string GetSolidPrefix(ref string templateName)
        {
            StringBuilder prefix = new StringBuilder();
            StringBuilder result = new StringBuilder();

            int i = 0;
            bool isPrefix = false;


            for (; i < templateName.Length; i++)
            {
                char ch = templateName[i];

                if (IsDynamicListChar(ch))
                {
                    isPrefix = true;
                }
                
                if(isPrefix)
                {
                    result.Append(ch);
                }
                else
                {
                    prefix.Append(ch);
                }
            }

            templateName = result.ToString();

            return prefix.ToString();
        }

        /// <summary>
        /// Replaces the list with the expansions of every current entry. When dlc is null or holds
        /// no entries, nothing is added, so the list ends empty.
        /// </summary>
        void AddListVarName(string listVarName, DynamicListCollection dlc)
        {
            DynamicTemplateContentList result = new DynamicTemplateContentList();

            foreach (DynamicTemplateContent item in this)
            {
                ProcessItem(listVarName, item, dlc, result);
            }

            // Clears only after the loop, because the loop enumerates this list and changing a
            // List during enumeration throws.
            Clear();

            AddRange(result);
        }

        /// <summary>
        /// Collects the text between each pair of '?' marks, in order and including repeats:
        /// "a?X?b?Y1?" gives "X" and "Y1". An unclosed final '?' adds nothing, and "??" adds an
        /// empty name.
        /// </summary>
        List<string> GetTemplateListNames(Template template)
        {
            if (template == null)
            {
                return null;
            }

            string templateName = template.Name;
            if (string.IsNullOrEmpty(templateName))
            {
                return null;
            }

            List<string> listNames = new List<string>();

            bool inList = false;
            StringBuilder sb = null;

            for (int i = 0; i < templateName.Length; i++)
            {
                char ch = templateName[i];

                if (IsDynamicListChar(ch))
                {
                    if (inList)
                    {
                        if (sb != null)
                        {
                            listNames.Add(sb.ToString());
                        }

                        inList = false;
                    }
                    else
                    {
                        sb = new StringBuilder();
                        inList = true;
                    }
                }

                else if (sb != null && inList)
                {
                    sb.Append(ch);
                }
            }

            return listNames;
        }

        /// <summary>
        /// Strips trailing digits so that numbered placeholders share one list: "Page2" gives
        /// "Page", "12" gives "", and "Page" is returned unchanged.
        /// </summary>
        static string GetClearListName(string nameInTemplate)
        {
            int numbersCount = 0;

            for (int i = nameInTemplate.Length - 1; i >= 0; i--)
            {
                char ch = nameInTemplate[i];
                if (!char.IsNumber(ch))
                {
                    break;
                }

                numbersCount++;
            }

            if (numbersCount != 0)
            {
                return nameInTemplate.Remove(nameInTemplate.Length - numbersCount);
            }

            return nameInTemplate;
        }

        bool IsDynamicListChar(char ch)
        {
            return (ch == '?');
        }

        DynamicListCollection GetDynamicLists(string listName, LanguageDynamicLists languageDynamicLists)
        {
            // Returns null for an empty name or missing language lists; otherwise it returns
            // whatever GetByVariableName yields.
            if (string.IsNullOrEmpty(listName) || languageDynamicLists == null)
            {
                return null;
            }

            // ?Page1? ?Page2? ?Page3?

            DynamicListCollection dlc = languageDynamicLists.GetByVariableName(listName);

            return dlc;
        }

        /// <summary>
        /// Each clone records listVarName with its digits kept, and takes the entry's Name as the
        /// mnemonic. Two lists holding 2 and 3 entries give 5 clones of one dtc. Null lists are
        /// skipped.
        /// </summary>
        void ProcessItem(string listVarName, DynamicTemplateContent dtc, DynamicListCollection dlc, DynamicTemplateContentList result)
        {
            if (result == null)
            {
                result = new DynamicTemplateContentList();
            }

            if (dlc == null || dtc == null)
            {
                return;
            }

            foreach (DynamicList dl in dlc)
            {
                if (dl == null)
                {
                    continue;
                }
                
                foreach (DynamicEntry dynamicEntry in dl.Entries.Values)
                {
                    DynamicTemplateContent cloned = dtc.GetCloned();
                    cloned.AddMnemonic(listVarName, dynamicEntry.Name);

                    result.Add(cloned);
                }
            }
        }
    }
}

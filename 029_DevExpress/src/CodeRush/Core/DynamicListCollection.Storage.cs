namespace DevExpress.CodeRush.Core
{
    public partial class DynamicListCollection
    {
        const string STR_ListsSection = "Lists";
        const string STR_Count = "Count";

        static string ListSection(int index)
        {
            return "List" + index;
        }

        /// <summary>
        /// Adds the lists kept in the storage ("Core\Dynamic Lists", in the language the storage is set to):
        /// a section a list, in the order saved, with its entries' mnemonics and expansions.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            int count = storage.ReadInt32(STR_ListsSection, STR_Count, 0);
            for (int i = 0; i < count; i++)
            {
                string section = ListSection(i);
                DynamicList list = new DynamicList();
                list.DisplayName = storage.ReadString(section, "DisplayName");
                list.TemplateVariable = storage.ReadString(section, "TemplateVariable");
                list.Comment = storage.ReadString(section, "Comment");
                list.HoldsTypes = storage.ReadBoolean(section, "HoldsTypes", false);
                list.GenericAddition = storage.ReadString(section, "GenericAddition");
                int entries = storage.ReadInt32(section, "EntryCount", 0);
                for (int j = 0; j < entries; j++)
                {
                    string key = storage.ReadString(section, "Key" + j);
                    if (!string.IsNullOrEmpty(key))
                        list.Add(key, storage.ReadString(section, "Expansion" + j));
                }
                Add(list);
            }
        }

        /// <summary>
        /// Writes the lists to the storage as Load reads them, in place of those kept there.
        /// </summary>
        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            int oldCount = storage.ReadInt32(STR_ListsSection, STR_Count, 0);
            for (int i = 0; i < oldCount; i++)
                storage.EraseSection(ListSection(i));
            storage.WriteInt32(STR_ListsSection, STR_Count, Count);
            for (int i = 0; i < Count; i++)
            {
                DynamicList list = this[i];
                string section = ListSection(i);
                storage.WriteString(section, "DisplayName", list.DisplayName ?? string.Empty);
                storage.WriteString(section, "TemplateVariable", list.TemplateVariable ?? string.Empty);
                storage.WriteString(section, "Comment", list.Comment ?? string.Empty);
                storage.WriteBoolean(section, "HoldsTypes", list.HoldsTypes);
                storage.WriteString(section, "GenericAddition", list.GenericAddition ?? string.Empty);
                storage.WriteInt32(section, "EntryCount", list.Entries.Count);
                int j = 0;
                foreach (DynamicEntry entry in list.Entries.Values)
                {
                    storage.WriteString(section, "Key" + j, entry.Key);
                    storage.WriteString(section, "Expansion" + j, entry.ExpansionText);
                    j++;
                }
            }
        }
    }
}

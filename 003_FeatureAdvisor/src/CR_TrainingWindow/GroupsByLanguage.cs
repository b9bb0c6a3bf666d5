/*
 * Keeps one Groups instance per language id, creating the dictionary on first access.
 */
using System.Collections.Generic;

namespace CR_TrainingWindow {
    public class GroupsByLanguage {
        Dictionary<string, Groups> groupsList = null;
        public Dictionary<string, Groups> GroupsList { get { if (groupsList == null) groupsList = new Dictionary<string, Groups>(); return groupsList; } }
    }
}

using System.Collections.Generic;

namespace CR_TrainingWindow {
    /// <summary>
    /// A template a template item refers to: its full name (category path and name, see
    /// TemplateNames) and the indexes of the template's data items that apply; none (null) means
    /// all of them.
    /// </summary>
    public class TemplateDataName {
        private string name;
        private List<int> indexes;

        /// <summary>
        /// Xml constructor
        /// </summary>
        public TemplateDataName() {
        }
        public TemplateDataName(string name) {
            this.name = name;
        }

        public void AddIndex(int index) {
            if (index < 0)
                return;
            if (indexes == null)
                indexes = new List<int>();
            if (!indexes.Contains(index))
                indexes.Add(index);
        }

        public void RemoveIndex(int index) {
            if (indexes != null)
                indexes.Remove(index);
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }
        public List<int> Indexes {
            get { return indexes; }
            set { indexes = value; }
        }
    }
}

/*
 * Holds simple values. AlternativeWrapper carries a single data-item index. TemplateWrapper
 * carries a folder flag, a full name and a data count.
 */
using System;

namespace CR_TrainingWindow {
    public class AlternativeWrapper {
        private int index;

        public AlternativeWrapper(int index) {
            this.index = index;
        }

        public int Index { get { return index;} }

    }

    public class TemplateWrapper {
        private bool isFolder;
        private string name;
        private int dataCount;

        public TemplateWrapper(bool isFolder, string parentName, string name) {
            this.isFolder = isFolder;
            // The name is built with TemplateNames.Concat, so parent "A" and name "B" give "A/B",
            // and an empty parent gives just "B".
            this.name = TemplateNames.Concat(parentName, name);
        }

        /// <summary>
        /// The three-argument constructor leaves dataCount at 0.
        /// </summary>
        public TemplateWrapper(bool isFolder, string parentName, string name, int dataCount)
            : this(isFolder, parentName, name) {
            this.dataCount = dataCount;
        }

        public int DataCount { get { return dataCount;} }

        public bool IsFolder { get {return isFolder;} }
        public string Name { get{return name;} }
    }
}

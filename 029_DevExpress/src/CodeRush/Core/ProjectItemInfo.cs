/*
 * Pairs a project item name with its ProjectItemType;
 * GetAffectedProjectItemsEventArgs.AddProjectItemName creates one per non-empty name, and both
 * values stay settable afterward.
 */
namespace DevExpress.CodeRush.Core {
    public class ProjectItemInfo {
        public ProjectItemInfo(string name, ProjectItemType type) {
            _Type = type;
            _Name = name;
        }

        private ProjectItemType _Type;
        private string _Name;

        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }
        public ProjectItemType Type {
            get { return _Type; }
            set { _Type = value; }
        }
        
    }
}

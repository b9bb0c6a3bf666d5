/*
 * Holds one affected file for a ChangeDescriptor, together with a check mark and a scope element
 * that this class only stores. Items count as equal when their file paths match ignoring case.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class ChangeDescriptorItem
    {
        private ChangeDescriptor _Change;

        private SourceFile _FileNode;
        private IElement _Scope;

        private bool _IsChecked;

        public ChangeDescriptorItem(ChangeDescriptor change, SourceFile fileNode)
        {
            _Change = change;
            _FileNode = fileNode;
        }

        internal void SetChange(ChangeDescriptor change)
        {
            // A null owner is ignored and the current one is kept.
            if (change == null)
                return;

            _Change = change;
        }

        public bool IsEqualTo(ChangeDescriptorItem item)
        {
            if (item == null)
                return false;

            SourceFile file1 = FileNode;
            SourceFile file2 = item.FileNode;
            // An item whose file is null is never equal to another, not even to itself.
            if (file1 == null || file2 == null)
                return false;

            return (string.Compare(file1.FilePath, file2.FilePath, true) == 0);
        }

        public ChangeDescriptor Change
        {
            get 
            { 
                return _Change;
            }
        }

        public SourceFile FileNode
        {
            get
            {
                return _FileNode;
            }
        }

        public IElement Scope
        {
            get { return _Scope; }
            set { _Scope = value; }
        }

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; }
        }
    }
}

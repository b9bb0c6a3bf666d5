/*
 * Holds Visual Studio documents as child nodes of a language element, adding each document at most
 * once and removing it by its position in the node list.
 */
using EnvDTE;
namespace DevExpress.CodeRush.StructuralParser
{
    public class MiscFiles : LanguageElement
    {

        public int GetFileIndex(VisualStudioDocument visualStudioDocument)
        {
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                // Only VisualStudioDocument nodes are compared, using ==; -1 means the document is
                // not a child.
                if (this.Nodes[i] is VisualStudioDocument)
                {
                    VisualStudioDocument element = (VisualStudioDocument)this.Nodes[i];
                    if (element == visualStudioDocument)
                        return i;
                }
            }
            return -1;
        }

        public void AddFile(VisualStudioDocument visualStudioDocument)
        {
            if (visualStudioDocument == null)
                return;
            if (GetFileIndex(visualStudioDocument) == -1)
                AddNode(visualStudioDocument);
        }

		public void RemoveFile(VisualStudioDocument visualStudioDocument)
		{
			if (visualStudioDocument == null)
				return;
			// An empty node list has nothing to remove, so the lookup is skipped.
			if ( Nodes == NodeList.Empty )
				return;
			int fileIndex = GetFileIndex(visualStudioDocument);
			if ( fileIndex >= 0 )
				Nodes.RemoveAt(fileIndex);
		}

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.MiscFiles;
            }
        }

    }
}

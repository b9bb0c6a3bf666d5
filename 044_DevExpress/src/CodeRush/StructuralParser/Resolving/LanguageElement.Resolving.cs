namespace DevExpress.CodeRush.StructuralParser
{
	// The node lists under the names the project and solution elements use for them: the lists
	// are made on first write (OwnNodes, OwnDetailNodes), and until then read as NodeList.Empty.
	public partial class LanguageElement
	{
		/// <summary>Makes the child node list, so that Nodes can be added to.</summary>
		protected void PrepareNodeList()
		{
			_ = OwnNodes;
		}
		/// <summary>Makes the detail node list, so that DetailNodes can be added to.</summary>
		protected void PrepareDetailNodeList()
		{
			_ = OwnDetailNodes;
		}
		/// <summary>The child nodes; NodeList.Empty until the list is made.</summary>
		protected NodeList InnerNodes { get { return Nodes; } }
		/// <summary>
		/// Sets the element's index among its parent's nodes. The model keeps no index of its own:
		/// an element's place is looked up in its parent's list, so there is nothing to set.
		/// </summary>
		public void SetIndex(int index)
		{
		}
		/// <summary>The IDE document of the file the element is in; null when the file isn't open in one.</summary>
		public IDocument Document
		{
			get
			{
				VisualStudioDocument file = FileNode;
				return file == null ? null : file.Document;
			}
		}
	}
}

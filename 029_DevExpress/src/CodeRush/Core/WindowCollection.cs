/*
 * Holds Visual Studio automation windows in a list; Disconnect hides each non-null window and then
 * empties the list, and the indexer casts entries back to Window.
 */
namespace DevExpress.CodeRush.Core
{
	using System.Collections;
	
	public class WindowCollection: CollectionBase
	{
		public void Add(EnvDTE.Window aWindow)
		{
			InnerList.Add(aWindow);
		}

		public void Remove(EnvDTE.Window aWindow)
		{
			InnerList.Remove(aWindow);
		}
		
		public void Disconnect()
		{
			foreach (EnvDTE.Window window in this)
			{
				if (window != null) // Sanity check
					window.Visible = false;
			}
			InnerList.Clear();			
		}
		
		public EnvDTE.Window this[int aIndex]
		{
			get{ return (EnvDTE.Window)InnerList[aIndex];}
		}
	}
}

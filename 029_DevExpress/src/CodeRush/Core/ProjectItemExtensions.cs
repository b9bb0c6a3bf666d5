namespace DevExpress.CodeRush.Core
{
	public static class ProjectItemExtensions
	{
		/// <summary>
		/// The full name of the file this project item depends upon (the item it is nested under in its project, as
		/// Window.xaml.cs under Window.xaml), or null when it is nested under none.
		/// </summary>
		public static string GetDependentUpon(this EnvDTE.ProjectItem item)
		{
			if (item == null || item.Collection == null)
				return null;
			EnvDTE.ProjectItem parent = item.Collection.Parent as EnvDTE.ProjectItem;
			if (parent == null || parent.FileCount < 1)
				return null;
			return parent.get_FileNames(1);
		}
	}
}

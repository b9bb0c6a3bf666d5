using System;
using System.IO;
using System.Reflection;
using CR_RecentFiles;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The recent files of CR_RecentFiles: recorded as files open, kept between sessions, filtered by name.</summary>
	public class RecentFilesTests
	{
		[Fact]
		public void OpenedFiles_AreListedMostRecentFirst_AndKeptForTheNextSession()
		{
			NavigationEditor.Document.SetCaret(1, 1);
			string folder = Path.Combine(Path.GetTempPath(), "011recent-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string alpha = Path.Combine(folder, "Alpha.cs"), basket = Path.Combine(folder, "Basket.cs");
				File.WriteAllText(alpha, "class Alpha { }");
				File.WriteAllText(basket, "class Basket { }");
				RecentFilesPlugIn plugIn = new RecentFilesPlugIn();
				plugIn.InitializePlugIn();
				MethodInfo opening = typeof(RecentFilesPlugIn).GetMethod("RecentFilesPlugIn_DocumentOpening", BindingFlags.NonPublic | BindingFlags.Instance);
				foreach (string file in new[] { alpha, basket, alpha })
					opening.Invoke(plugIn, new object[] { Activator.CreateInstance(typeof(DocumentOpeningEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { file, false }, null) });
				plugIn.FinalizePlugIn();

				// the next session reads the list the plug-in saved
				FileItemCollection files = new FileItemCollection();
				files.LoadOptions();
				files.AddFromFile();
				Assert.Equal(alpha, files[0].FullName);
				Assert.Equal(basket, files[1].FullName);
				for (int i = 2; i < files.Count; i++)
					Assert.DoesNotContain(folder, files[i].FullName);

				files.FilterExecute("b*");
				Assert.False(files[0].Visible);
				Assert.True(files[1].Visible);
				// an extension alone keeps every name
				files.FilterExecute(".cs");
				Assert.True(files[0].Visible);
				Assert.True(files[1].Visible);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void EntriesRemovedInTheWindow_LeaveTheList()
		{
			NavigationEditor.Document.SetCaret(1, 1);
			string folder = Path.Combine(Path.GetTempPath(), "011recent-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string alpha = Path.Combine(folder, "Alpha.cs"), basket = Path.Combine(folder, "Basket.cs");
				File.WriteAllText(alpha, "class Alpha { }");
				File.WriteAllText(basket, "class Basket { }");
				FileItemCollection files = new FileItemCollection();
				files.Insert(0, files.MakeFileItem(alpha));
				files.Insert(0, files.MakeFileItem(basket));
				using (FrmFileList form = new FrmFileList())
				{
					form.FileContainer = files;
					MethodInfo refresh = typeof(FrmFileList).GetMethod("RefreshFileList", BindingFlags.NonPublic | BindingFlags.Instance);
					refresh.Invoke(form, null);
					TreeList tree = (TreeList)typeof(FrmFileList).GetField("trFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					tree.Selection.Clear();
					tree.FocusedNode = ((FileItem)tree.Nodes[0].Tag).FullName == alpha ? tree.Nodes[0] : tree.Nodes[1];
					typeof(FrmFileList).GetMethod("RemoveSelectedEntries", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);

					// the window's next refresh (as typing in its filter does) lists only what is left
					refresh.Invoke(form, null);
					Assert.Equal(basket, ((FileItem)((TreeListNode)Assert.Single(tree.Nodes)).Tag).FullName);
					Assert.Equal(1, files.Count);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

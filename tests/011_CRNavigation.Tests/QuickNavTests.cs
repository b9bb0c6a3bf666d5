using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CR_QuickNav;
using Xunit;

namespace CR_Navigation.Tests
{
	/// <summary>The quick navigation dialog over the declarations of the C# file open in the editor.</summary>
	public class QuickNavTests
	{
		static string[] Listed(frmNavigation form)
		{
			ListBox list = (ListBox)typeof(frmNavigation).GetField("lstElements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			return list.Items.Cast<ElementWrapper>().Select(wrapper => wrapper.Name).ToArray();
		}

		[Fact]
		public void QuickNav_ListsTheFilesMembers_ThenThoseMatchingTheTypedCapitals()
		{
			Assert.NotNull(NavigationEditor.Document);
			ElementWrapperList elements = new ElementWrapperList();
			elements.Supplement(LocationFilters.CurrentFile, SourceInfo.CreateInstance(true));
			using (frmNavigation form = new frmNavigation())
			{
				// the action's parameters: type, member, access and location filters
				form.Start(null, elements, new[] { "", "AllMembers", "", "CurrentFile" });
				string[] listed = Listed(form);
				Assert.Contains("orderTotalCount", listed);
				Assert.Contains("M", listed);
				Assert.DoesNotContain("C", listed);

				form.SetFilterString("oTC");
				Assert.Equal(new[] { "orderTotalCount" }, Listed(form));
			}
		}
	}
}

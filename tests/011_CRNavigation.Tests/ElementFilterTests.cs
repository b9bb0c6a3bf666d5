using CR_QuickNav;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using Xunit;

namespace CR_Navigation.Tests
{
	/// <summary>The kind, access and location filters of the quick navigation list.</summary>
	public class ElementFilterTests
	{
		[Fact]
		public void Accept_NamespaceDeclaration_PassesTheNamespaceFilterAndNotTheModuleFilter()
		{
			ElementWrapper wrapper = new ElementWrapper(new UpperCaseLettersCache(), new Namespace("Orders"), false, 0, false, false, null);
			Assert.True(ElementFilter.Accept(LocationFilters.AllFiles, AccessFilters.All, ElementTypes.NameSpace, false, "", null, wrapper));
			Assert.False(ElementFilter.Accept(LocationFilters.AllFiles, AccessFilters.All, ElementTypes.Module, false, "", null, wrapper));
		}
	}
}

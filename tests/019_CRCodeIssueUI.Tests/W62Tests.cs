using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Linq;
using CR_KeyMappingsWindow;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class W62Tests
	{
		/// <summary>WPF's PresentationCore, which Mono lacks (the key mapping groups keep WPF colours), is its stand-in.</summary>
		static W62Tests() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}

		// The key mappings page keeps its groups of shortcuts in its storage: a group's name, colour (a WPF colour, stored
		// as a GDI one) and entries come back in order, and an entry naming no command is not loaded.
		[Fact]
		public void KeyMappings_GroupsComeBackFromTheirStorage() {
			CoreTests.Core.Start();
			ActionKeyInfoGroupCollection groups = new ActionKeyInfoGroupCollection();
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Key Mappings W62"))
				groups.Load(storage);
			ActionKeyInfoGroup group = groups.Add("Navigation");
			group.Color = CR_KeyMappingsWindow.Converter.ToMediaColor(Color.FromArgb(255, 200, 100, 50));
			group.Add(new ActionKeyInfo("Edit.GoToDefinition", "Go to definition"));
			group.Add(new ActionKeyInfo("", "Nothing"));
			group.Add(new ActionKeyInfo("Edit.FindAllReferences", "Find references"));
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Key Mappings W62"))
				groups.Save(storage);

			ActionKeyInfoGroupCollection loaded = new ActionKeyInfoGroupCollection();
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Key Mappings W62"))
				loaded.Load(storage);
			ActionKeyInfoGroup back = Assert.Single(loaded);
			Assert.Equal("Navigation", back.Name);
			Assert.Equal(Color.FromArgb(255, 200, 100, 50).ToArgb(), CR_KeyMappingsWindow.Converter.ToGdiColor(back.Color).ToArgb());
			Assert.Equal(new[] { "Edit.GoToDefinition", "Edit.FindAllReferences" }, back.Select(info => info.DisplayCommand).ToArray());
			Assert.Equal("Find references", back[1].Description);
		}
	}
}

using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Linq;
using CR_KeyMappingsWindow;
using CR_ShowColor;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace CodeIssueUITests
{
	public class KeyMappingsAndShowColorTests
	{
		/// <summary>
		/// WPF's PresentationCore, which Mono lacks (the key mapping groups keep WPF colours), is its stand-in; handed in as
		/// the test assembly loads, before another test's failed load of it is kept for the plug-ins' assembly.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void ServeWpfColours() {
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
			ViewOutlineTests.StartEditor();
			try {
				KeyMappingsRoundTrip();
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		static void KeyMappingsRoundTrip() {
			ActionKeyInfoGroupCollection groups = new ActionKeyInfoGroupCollection();
			// (what an earlier run kept there is cleared: the groups loaded are the defaults)
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Key Mappings Round Trip")) {
				storage.Clear();
				groups.Load(storage);
			}
			ActionKeyInfoGroup group = groups.Add("Navigation");
			group.Color = CR_KeyMappingsWindow.Converter.ToMediaColor(Color.FromArgb(255, 200, 100, 50));
			group.Add(new ActionKeyInfo("Edit.GoToDefinition", "Go to definition"));
			group.Add(new ActionKeyInfo("", "Nothing"));
			group.Add(new ActionKeyInfo("Edit.FindAllReferences", "Find references"));
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Key Mappings Round Trip"))
				groups.Save(storage);

			ActionKeyInfoGroupCollection loaded = new ActionKeyInfoGroupCollection();
			using (DecoupledStorage storage = new DecoupledStorage("Tests", "Key Mappings Round Trip"))
				loaded.Load(storage);
			ActionKeyInfoGroup back = Assert.Single(loaded);
			Assert.Equal("Navigation", back.Name);
			Assert.Equal(Color.FromArgb(255, 200, 100, 50).ToArgb(), CR_KeyMappingsWindow.Converter.ToGdiColor(back.Color).ToArgb());
			Assert.Equal(new[] { "Edit.GoToDefinition", "Edit.FindAllReferences" }, back.Select(info => info.DisplayCommand).ToArray());
			Assert.Equal("Find references", back[1].Description);
			// the command focused in the page's shortcuts tree is copied into the selected entry, one loaded as above
			Assert.Null(Record.Exception(() => back[0].Assign(back[1])));
		}

		// Show Color, made as the loader makes it: when the core decorates a CSS property of the open style sheet, the plug-in
		// adds a swatch of the colour literal's colour under the literal's digits, standing for the colour it read.
		[Fact]
		public void ShowColor_PaintsASwatchUnderACssColorLiteral() {
			const string code = "a {\n  color: #ff8000;\n}\n";
			ViewOutlineTests.StartEditor();
			// the markup languages' plug-in (CSS among them), as the loader makes it
			new BradaLor.HtmlLanguagePlugin();
			try {
				RefactoringTests.Editor.Open("Site.css", code, "CSS");
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				SourceFile file = CodeRush.Source.ActiveSourceFile;
				CssPropertyDeclaration property = FindProperty(file);
				Assert.NotNull(property);
				// (its initialization, as the loader's, ends its construction)
				using (ShowColorPlugIn plugIn = new ShowColorPlugIn()) {
					try {
						DecorateLanguageElementEventArgs args = new DecorateLanguageElementEventArgs(document, null, null, property);
						typeof(EventNexus).GetMethod("OnDecorateLanguageElement", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { this, args });
						TextDocumentTile swatch = Assert.IsAssignableFrom<TextDocumentTile>(Assert.Single(args.Adornments[ZenmeRixAdornmentLayers.Editor]));
						Assert.Equal(2, swatch.Start.Row);
						Assert.Equal(10, swatch.Start.Column);
						Assert.Equal(2, swatch.End.Row);
						Assert.Equal(16, swatch.End.Column);
						Assert.Same(plugIn, swatch.Master);
						Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), ((Color)swatch.Object.GetType().GetProperty("BarColor").GetValue(swatch.Object)).ToArgb());
					}
					finally {
						plugIn.FinalizePlugIn();
					}
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		static CssPropertyDeclaration FindProperty(LanguageElement element) {
			if (element == null)
				return null;
			if (element is CssPropertyDeclaration)
				return (CssPropertyDeclaration)element;
			foreach (LanguageElement child in element.Nodes) {
				CssPropertyDeclaration found = FindProperty(child);
				if (found != null)
					return found;
			}
			foreach (object detail in element.DetailNodes) {
				CssPropertyDeclaration found = FindProperty(detail as LanguageElement);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}

using System;
using System.IO;
using System.Reflection;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using EditorTextModel;
using TextDocument = EditorTextModel.TextDocument;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace System.Runtime.CompilerServices {
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DevExpress.CodeRush.VisualStudio.Tests {
	static class WpfStandIn {
		/// <summary>
		/// Mono has no WPF: the window type that the IDE services' signatures name comes from its stand-in, handed in
		/// before any test loads those services.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void HandIn() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				string name = new AssemblyName(args.Name).Name;
				if (name != "PresentationFramework" && name != "PresentationCore")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}
	}

	public class WorkspaceDocumentsTests {
		/// <summary>A workspace whose documents the test opens in editor buffers, as the IDE's workspace does.</summary>
		class EditorWorkspace : Workspace {
			public EditorWorkspace() : base(Microsoft.CodeAnalysis.Host.Mef.MefHostServices.DefaultHost, "Editor") { }
			public void Load(SolutionInfo solution) => OnSolutionAdded(solution);
			public void Open(DocumentId id, SourceTextContainer container) => OnDocumentOpened(id, container);
		}

		static DocumentInfo CreateDocument(ProjectId project, string name, string text, string filePath) {
			return DocumentInfo.Create(DocumentId.CreateNewId(project), name, loader: TextLoader.From(TextAndVersion.Create(SourceText.From(text), VersionStamp.Create())), filePath: filePath);
		}

		[Fact]
		public void ListsTheDocumentsOfAFileLinkedIntoTwoProjects() {
			const string shared = "/src/Shared.cs";
			var workspace = new EditorWorkspace();
			var buffer = new TextBuffer("class Shared { }");
			var textDocument = new TextDocument(shared, buffer);
			ProjectId first = ProjectId.CreateNewId(), second = ProjectId.CreateNewId();
			DocumentInfo[] linked = { CreateDocument(first, "Shared.cs", "class Shared { }", shared), CreateDocument(second, "Shared.cs", "class Shared { }", shared) };
			workspace.Load(SolutionInfo.Create(SolutionId.CreateNewId(), VersionStamp.Create(), "/src/Shop.sln", new[] {
				ProjectInfo.Create(first, VersionStamp.Create(), "First", "First", LanguageNames.CSharp, documents: new[] { linked[0], CreateDocument(first, "Other.cs", "class Other { }", "/src/Other.cs") }),
				ProjectInfo.Create(second, VersionStamp.Create(), "Second", "Second", LanguageNames.CSharp, documents: new[] { linked[1] })
			}));
			DocumentId[] ids = linked.Select(document => document.Id).ToArray();
			foreach (DocumentId id in ids)
				workspace.Open(id, buffer.AsTextContainer());

			// The IDE services get the engine's solution services over its workspace, as the composition hands them in
			// (the composition can't list the IDE services' members under Mono).
			var workspaceServices = new WorkspaceServices();
			workspaceServices.Start(workspace);
			var services = (IVsServices)Activator.CreateInstance(typeof(IVsServices).Assembly.GetType("DevExpress.CodeRush.VisualStudio.VSServices"), true);
			services.GetType().GetProperty("SolutionServices").SetValue(services, new SolutionServices(workspaceServices));
			try {
				Assert.Same(workspace, services.GetWorkspace(textDocument));
				Assert.Equal(new[] { "First", "Second" }, services.GetRelatedDocuments(textDocument).Select(document => document.Project.Name).OrderBy(name => name));
				Document document = services.GetCodeAnalysisDocument(textDocument);
				Assert.Equal(ids[0], document.Id);
				Assert.Equal("First", services.GetProjectForDocument(textDocument).Name);
			}
			finally {
				workspaceServices.Stop();
			}
		}
	}
}

using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.CodeAnalysis.CodeStyle.Options;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.VisualStudio.CodeCompletion;
using DevExpress.CodeRush.VisualStudio.Services;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using EditorTextModel;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Shell.Interop;
using Moq;
using Xunit;
using ICompletionSession = DevExpress.CodeRush.Foundation.CodeCompletion.ICompletionSession;
using IIdeCompletionSession = Microsoft.VisualStudio.Language.Intellisense.ICompletionSession;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class IdeServicesTests {
		/// <summary>A language's completion list, which adds entries as it learns them.</summary>
		class GrowingCompletionSet : CompletionSet {
			public GrowingCompletionSet(params Completion[] completions) : base("All", "All", null, completions, new Completion[0]) { }
			public void Add(string text, string kind) => WritableCompletions.Add(new Completion(text, text, null, null, kind));
		}

		/// <summary>
		/// A part of 052 with its imports filled as the IDE's MEF fills them (its lists of many exports empty: the
		/// framework's own MEF can't fill a list-typed import that the IDE's can).
		/// </summary>
		static T Compose<T>(string typeName, params object[] exports) {
			Type type = typeof(ICompletionFactory).Assembly.GetType(typeName.StartsWith("DevExpress.") ? typeName : "DevExpress.CodeRush.VisualStudio." + typeName, true);
			object part = Activator.CreateInstance(type, true);
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				// Either MEF's attributes (the framework's or the portable one).
				string[] imports = property.GetCustomAttributes(true).Select(a => a.GetType().Name).ToArray();
				if (imports.Contains("ImportManyAttribute"))
					property.SetValue(part, Activator.CreateInstance(typeof(List<>).MakeGenericType(property.PropertyType.GetGenericArguments())));
				else if (imports.Contains("ImportAttribute"))
					property.SetValue(part, exports.FirstOrDefault(property.PropertyType.IsInstanceOfType));
			}
			return (T)part;
		}

		[Fact]
		public void ACompletionSessionFollowsTheIdeListUntilItIsDismissed() {
			var buffer = new TextBuffer("<div class=\"a\"></div>");
			new EditorTextModel.TextDocument("/src/Page.html", buffer);
			var documents = new Mock<ITextDocumentServices>();
			documents.Setup(d => d.ActiveTextDocument).Returns(buffer.ToCRTextDocument());
			var activeContext = new Mock<IActiveContextServices>();
			activeContext.Setup(c => c.GetActiveDocumentLanguage()).Returns("HTML");
			ICompletionFactory factory = Compose<ICompletionFactory>("CodeCompletion.CompletionFactory", documents.Object, activeContext.Object);

			var members = new GrowingCompletionSet(new Completion("onclick", "onclick", null, null, "2"), new Completion("class", "class", null, null, "3"));
			var ideSession = new Mock<IIdeCompletionSession>();
			ideSession.Setup(s => s.CompletionSets).Returns(new ReadOnlyObservableCollection<CompletionSet>(new ObservableCollection<CompletionSet> { members }));
			ideSession.Setup(s => s.SelectedCompletionSet).Returns(members);
			ICompletionSession session = factory.CreateSession(ideSession.Object);

			ICompletionSet set = session.SelectedCompletionSet;
			Assert.Equal("All", set.DisplayName);
			Assert.Equal(new[] { CompletionType.Delegate, CompletionType.Field }, set.Completions.Select(c => c.Type).ToArray());
			set.SelectCompletion(set.Completions[1], true, true);
			Assert.Equal("class", members.SelectionStatus.Completion.DisplayText);
			Assert.True(members.SelectionStatus.IsSelected);

			// The selected list follows the IDE's list: it is rebuilt on each change.
			members.Add("id", "3");
			Assert.Equal(new[] { "onclick", "class", "id" }, set.Completions.Select(c => c.DisplayText));

			int dismissed = 0;
			session.Dismissed += (sender, e) => dismissed++;
			ideSession.Raise(s => s.Dismissed += null, EventArgs.Empty);
			Assert.Equal(1, dismissed);
			members.Add("style", "3");
			Assert.Equal(3, set.Completions.Count);
		}

		/// <summary>
		/// The typed text matches the selected entry of the IDE's list when its capitals begin the entry's words in
		/// order, up to the last word.
		/// </summary>
		[Fact]
		public void TypedCapitalsMatchTheSelectedCompletionUpToItsLastWord() {
			var buffer = new TextBuffer("PF");
			var pointF = new Completion("PointF");
			var set = new CompletionSet("All", "All", buffer.CurrentSnapshot.CreateTrackingSpan(0, 2, Microsoft.VisualStudio.Text.SpanTrackingMode.EdgeInclusive), new[] { pointF }, new Completion[0]);
			set.SelectionStatus = new CompletionSelectionStatus(pointF, true, true);
			var view = new Mock<Microsoft.VisualStudio.Text.Editor.IWpfTextView>();
			view.Setup(v => v.TextBuffer).Returns(buffer);
			var ideSession = new Mock<IIdeCompletionSession>();
			ideSession.Setup(s => s.IsStarted).Returns(true);
			ideSession.Setup(s => s.SelectedCompletionSet).Returns(set);
			var handlers = new Mock<ISessionStackHandlersManagerProvider>();
			handlers.Setup(p => p.GetManager().GetSessionStackHandler(view.Object).TopCompletionSession).Returns(ideSession.Object);
			var vs = new Mock<IVsServices>();
			vs.Setup(s => s.GetActiveWpfTextView()).Returns(view.Object);
			Assert.True(Compose<ICompletionServices>("Services.VSCompletionServices", vs.Object, handlers.Object).HasSelectedCompletion());
		}
	
		[Fact]
		public void AProgramStartsUnderTheDebuggerWithTheEnvironmentItsConfigAdds() {
			string folder = Path.Combine(Path.GetTempPath(), "debug-engine-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				string program = Path.Combine(folder, "Runner.exe");
				File.WriteAllText(program + ".config", "<configuration><appsettings><environment name=\"B\" value=\"config\"/><environment value=\"x\"/></appsettings></configuration>");
				VsDebugTargetInfo3 launched = default(VsDebugTargetInfo3);
				var debugger = new Mock<IVsDebugger3>();
				debugger.Setup(d => d.LaunchDebugTargets3(1, It.IsAny<VsDebugTargetInfo3[]>(), It.IsAny<VsDebugTargetProcessInfo[]>()))
					.Callback((uint count, VsDebugTargetInfo3[] targets, VsDebugTargetProcessInfo[] results) => { launched = targets[0]; results[0].dwProcessId = 4242; })
					.Returns(0);
				var services = new Mock<IVsServices>();
				services.Setup(s => s.Query<SVsShellDebugger, IVsDebugger3>()).Returns(debugger.Object);
				IDebugEngine engine = new DebugEngine { VsServices = services.Object };

				int processId;
				Assert.True(engine.StartDebug(program, "--all", false, new Dictionary<string, string> { { "A", "1" }, { "B", "caller" } }, out processId));
				Assert.Equal(4242, processId);
				Assert.Equal(program, launched.bstrExe);
				Assert.Equal(folder, launched.bstrCurDir);
				Assert.Equal("--all", launched.bstrArg);
				Assert.Equal("A=1\0B=config\0\0", launched.bstrEnv);
				Assert.Equal(VSConstants.DebugEnginesGuids.ManagedOnlyEngineV4_guid, launched.guidLaunchDebugEngine);

				// No arguments at all is no launch; a debugger that refuses gives no process.
				Assert.False(engine.StartDebug(program, null, false, out processId));
				debugger.Setup(d => d.LaunchDebugTargets3(1, It.IsAny<VsDebugTargetInfo3[]>(), It.IsAny<VsDebugTargetProcessInfo[]>())).Returns(VSConstants.E_FAIL);
				Assert.False(engine.StartDebug(program, string.Empty, true, out processId));
				Assert.Equal(-1, processId);
			} finally {
				Directory.Delete(folder, true);
			}
		}
	
		static EnvDTE.Property Option(string name, object value) {
			var property = new Mock<EnvDTE.Property>();
			property.Setup(p => p.Name).Returns(name);
			property.Setup(p => p.Value).Returns(value);
			return property.Object;
		}

		[Fact]
		public void TheIdesCodeStyleOptionsOfALanguageAreReadAsTheEngineAsksThem() {
			var page = new[] {
				Option("SortUsings_PlaceSystemFirst", 1),
				Option("Style_UseImplicitTypeWhereApparent", "<CodeStyleOption Value=\"false\" />"),
				Option("Style_UseImplicitTypeForIntrinsicTypes", false),
				Option("Style_UseImplicitTypeWherePossible", 0),
				Option("Style_QualifyMemberAccessWithThisOrMe", 1),
				Option("Style_QualifyEventAccess", "<CodeStyleOption Value=\"false\" />"),
				Option("Style_PreferIntrinsicPredefinedTypeKeywordInDeclaration_CodeStyle", "<CodeStyleOption Value=\"false\" />"),
				Option("Style_PreferIntrinsicPredefinedTypeKeywordInMemberAccess", "not xml"),
			};
			var properties = new Mock<EnvDTE.Properties>();
			properties.Setup(p => p.GetEnumerator()).Returns(() => page.GetEnumerator());
			var dte = new Mock<EnvDTE80.DTE2>();
			dte.Setup(d => d.get_Properties("TextEditor", "CSharp-Specific")).Returns(properties.Object);
			var services = new Mock<IVsServices>();
			services.Setup(s => s.DTE).Returns(dte.Object);
			var settings = Compose<ILanguageSpecificSettingsService>("Services.VSLanguageSpecificSettingsService", services.Object);

			Assert.True(settings.GetPlaceSystemReferencesFirstValue("C#"));
			Assert.Equal(LocalDeclarationStyle.Inline, settings.GetLocalDeclarationStyle("C#"));
			Assert.True(settings.GetQualifyAccess("C#", AccessKind.Field));
			Assert.False(settings.GetQualifyAccess("C#", AccessKind.Event));
			Assert.False(settings.UseKeywordForTypeReferences("C#"));
			Assert.True(settings.UseKeywordForStatic("C#"));
			// Visual Basic's own page holds none of them: the defaults.
			Assert.Equal(LocalDeclarationStyle.Full, settings.GetLocalDeclarationStyle("Visual Basic"));
			Assert.False(settings.GetQualifyAccess("Visual Basic", AccessKind.Field));
		}
	
		static T[] Items<T>(params T[] items) => items;

		[Fact]
		public void AResourceIsAddedToAProjectsResourceFileAndItsUndoRestoresTheFile() {
			string folder = Path.Combine(Path.GetTempPath(), "resources-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				string resx = Path.Combine(folder, "Resources.resx");
				using (var writer = new System.Resources.ResXResourceWriter(resx))
					writer.AddResource("Title", "Orders");
				string original = File.ReadAllText(resx);
				Microsoft.CodeAnalysis.Project project = new Microsoft.CodeAnalysis.AdhocWorkspace().AddProject("Shop", Microsoft.CodeAnalysis.LanguageNames.CSharp);

				// The IDE's project "Shop", which holds the resource file.
				var item = new Mock<EnvDTE.ProjectItem>();
				item.Setup(i => i.get_FileNames(0)).Returns(resx);
				var items = new Mock<EnvDTE.ProjectItems>();
				items.Setup(i => i.GetEnumerator()).Returns(() => Items(item.Object).GetEnumerator());
				var ideProject = new Mock<EnvDTE.Project>();
				ideProject.Setup(p => p.Name).Returns("Shop");
				ideProject.Setup(p => p.FileName).Returns(Path.Combine(folder, "Shop.csproj"));
				ideProject.Setup(p => p.ProjectItems).Returns(items.Object);
				var projects = new Mock<EnvDTE.Projects>();
				projects.Setup(p => p.GetEnumerator()).Returns(() => Items(ideProject.Object).GetEnumerator());
				var dte = new Mock<EnvDTE80.DTE2>();
				dte.Setup(d => d.Solution.Projects).Returns(projects.Object);
				var services = new Mock<IVsServices>();
				services.Setup(s => s.DTE).Returns(dte.Object);
				var helper = Compose<DevExpress.CodeAnalysis.Resources.IResourcesProjectHelper>("DevExpress.CodeAnalysis.Resources.ResourceProjectHelper", services.Object, new Mock<ITextDocumentServices>().Object);
				var undoSteps = new List<IUndoUnit>();
				var undo = new Mock<DevExpress.CodeAnalysis.Undo.IRefactoringUndoUnitFactory>();
				undo.Setup(u => u.RegisterUndoUnit(It.IsAny<IUndoUnit>())).Callback<IUndoUnit>(undoSteps.Add);
				var resources = Compose<DevExpress.CodeAnalysis.Resources.IResourceServices>("Services.ResourceServices", helper, undo.Object);

				Assert.False(resources.IsUniqueResourceName("Title", resx, "Shop"));
				Assert.Equal("Title1", resources.GetUniqueResourceName("Title", resx, "Shop"));
				Assert.True(resources.AddResource("Caption", "Order list", resx, project));
				Assert.False(resources.IsUniqueResourceName("Caption", resx, "Shop"));
				Microsoft.CodeAnalysis.Text.TextSpan span = resources.GetResourceNameSpan(resx, "Shop", "Caption");
				Assert.Equal("Caption", File.ReadAllText(resx).Substring(span.Start, span.Length));

				var step = Assert.IsAssignableFrom<DevExpress.CodeRush.Foundation.Undo.UndoUnit>(Assert.Single(undoSteps));
				step.OnExecute();
				Assert.Equal(original, File.ReadAllText(resx));
				Assert.True(resources.IsUniqueResourceName("Caption", resx, "Shop"));
			} finally {
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AResourceAddedToAProjectInASolutionFolderRunsItsGenerator() {
			string folder = Path.Combine(Path.GetTempPath(), "resources-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				string resx = Path.Combine(folder, "Resources.resx");
				using (var writer = new System.Resources.ResXResourceWriter(resx))
					writer.AddResource("Title", "Orders");
				Microsoft.CodeAnalysis.Project project = new Microsoft.CodeAnalysis.AdhocWorkspace().AddProject("Shop", Microsoft.CodeAnalysis.LanguageNames.CSharp);

				// The IDE's project "Shop", which holds the resource file, in the solution folder "Source".
				var customTool = new Mock<EnvDTE.Property>();
				customTool.SetupProperty(p => p.Value);
				var item = new Mock<EnvDTE.ProjectItem>();
				item.Setup(i => i.get_FileNames(0)).Returns(resx);
				item.Setup(i => i.Properties.Item("CustomTool")).Returns(customTool.Object);
				var items = new Mock<EnvDTE.ProjectItems>();
				items.Setup(i => i.GetEnumerator()).Returns(() => Items(item.Object).GetEnumerator());
				var ideProject = new Mock<EnvDTE.Project>();
				ideProject.Setup(p => p.Name).Returns("Shop");
				ideProject.Setup(p => p.FileName).Returns(Path.Combine(folder, "Shop.csproj"));
				ideProject.Setup(p => p.ProjectItems).Returns(items.Object);
				var folderItem = new Mock<EnvDTE.ProjectItem>();
				folderItem.Setup(i => i.SubProject).Returns(ideProject.Object);
				var folderItems = new Mock<EnvDTE.ProjectItems>();
				folderItems.Setup(i => i.GetEnumerator()).Returns(() => Items(folderItem.Object).GetEnumerator());
				var solutionFolder = new Mock<EnvDTE.Project>();
				solutionFolder.Setup(p => p.Name).Returns("Source");
				solutionFolder.Setup(p => p.FileName).Returns(string.Empty);
				solutionFolder.Setup(p => p.ProjectItems).Returns(folderItems.Object);
				var projects = new Mock<EnvDTE.Projects>();
				projects.Setup(p => p.GetEnumerator()).Returns(() => Items(solutionFolder.Object).GetEnumerator());
				var dte = new Mock<EnvDTE80.DTE2>();
				dte.Setup(d => d.Solution.Projects).Returns(projects.Object);
				var services = new Mock<IVsServices>();
				services.Setup(s => s.DTE).Returns(dte.Object);
				var helper = Compose<DevExpress.CodeAnalysis.Resources.IResourcesProjectHelper>("DevExpress.CodeAnalysis.Resources.ResourceProjectHelper", services.Object, new Mock<ITextDocumentServices>().Object);
				var resources = Compose<DevExpress.CodeAnalysis.Resources.IResourceServices>("Services.ResourceServices", helper, new Mock<DevExpress.CodeAnalysis.Undo.IRefactoringUndoUnitFactory>().Object);

				Assert.True(resources.AddResource("Caption", "Order list", resx, project));
				Assert.Equal("ResXFileCodeGenerator", customTool.Object.Value);
			} finally {
				Directory.Delete(folder, true);
			}
		}
	
		delegate void NextHierarchy(uint count, IVsHierarchy[] hierarchies, out uint fetched);

		[Fact]
		public void ADocumentIsRenamedThroughItsProjectAndItsUndoRenamesItBack() {
			const string projectPath = "/src/Shop/Shop.csproj", filePath = "/src/Shop/Order.cs";
			var item = new Mock<EnvDTE.ProjectItem>();
			item.SetupProperty(i => i.Name, "Order.cs");
			// The IDE's solution with its one loaded project, which holds the file as its item 7, under the item's name.
			var project = new Mock<IVsHierarchy>();
			object extObject = item.Object;
			project.Setup(p => p.GetProperty(7, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject)).Returns(VSConstants.S_OK);
			string mkDocument = projectPath;
			project.As<IVsProject>().Setup(p => p.GetMkDocument(VSConstants.VSITEMID_ROOT, out mkDocument)).Returns(VSConstants.S_OK);
			int found = 1;
			uint itemId = 7;
			project.As<IVsProject>().Setup(p => p.IsDocumentInProject(It.Is<string>(path => path == "/src/Shop/" + item.Object.Name), out found, It.IsAny<VSDOCUMENTPRIORITY[]>(), out itemId)).Returns(VSConstants.S_OK);
			int listed = 0;
			var projects = new Mock<IEnumHierarchies>();
			projects.Setup(e => e.Next(1, It.IsAny<IVsHierarchy[]>(), out It.Ref<uint>.IsAny))
				.Callback(new NextHierarchy((uint count, IVsHierarchy[] hierarchies, out uint fetched) => { fetched = listed++ == 0 ? 1u : 0u; hierarchies[0] = project.Object; }))
				.Returns(VSConstants.S_OK);
			IEnumHierarchies projectEnum = projects.Object;
			var solution = new Mock<IVsSolution>();
			solution.Setup(s => s.GetProjectEnum(It.IsAny<uint>(), ref It.Ref<Guid>.IsAny, out projectEnum)).Returns(VSConstants.S_OK);
			var ide = new Mock<IServiceProvider>();
			ide.Setup(p => p.GetService(typeof(SVsSolution))).Returns(solution.Object);
			var serviceProviderFactory = new Mock<DevExpress.CodeRush.Platform.IServiceProviderFactory>();
			serviceProviderFactory.Setup(f => f.GetGlobalServiceProvider()).Returns(ide.Object);
			var undoSteps = new List<IUndoUnit>();
			var undo = new Mock<DevExpress.CodeAnalysis.Undo.IUndoServices>();
			undo.Setup(u => u.AddUndo(It.IsAny<IUndoUnit>())).Callback<IUndoUnit>(undoSteps.Add);
			var undoStepsFactory = Compose<DevExpress.CodeAnalysis.Undo.IRefactoringUndoUnitFactory>("Services.RefactoringUndoUnitFactory", serviceProviderFactory.Object);
			var renames = Compose<DevExpress.CodeAnalysis.IDocumentRenameService>("Services.VSDocumentRenameService", serviceProviderFactory.Object, undoStepsFactory, undo.Object);

			Assert.True(renames.RenameDocument(projectPath, filePath, "PurchaseOrder", withUndo: true));
			Assert.Equal("PurchaseOrder.cs", item.Object.Name);
			var step = Assert.IsAssignableFrom<DevExpress.CodeRush.Foundation.Undo.UndoUnit>(Assert.Single(undoSteps));
			listed = 0;
			step.OnExecute();
			Assert.Equal("Order.cs", item.Object.Name);
			// A file of no project of the solution is no rename.
			listed = 0;
			Assert.False(renames.RenameDocument("/src/Other/Other.csproj", "/src/Other/Order.cs", "PurchaseOrder"));
		}
	}
}

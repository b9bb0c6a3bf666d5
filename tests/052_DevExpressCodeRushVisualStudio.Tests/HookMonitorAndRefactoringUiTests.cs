using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Win32;
using System.Threading;
using DevExpress.CodeAnalysis.Wrappers;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using EditorTextModel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualStudio.Tests {
	public class HookMonitorAndRefactoringUiTests {
		/// <summary>
		/// The keyboard hook's monitor as the engine composes it: one of the engine's startable parts (so the engine
		/// installs the hook when it starts its parts), the same instance as the exported monitor, with the engine's key
		/// events handed in. Its keys can't be followed here: each key's arguments read the keyboard's state from
		/// Windows (GetAsyncKeyState), which Mono lacks.
		/// </summary>
		[Fact]
		public void TheEngineStartsTheKeyboardHookMonitorAmongItsParts() {
			Assembly vs = typeof(HookMonitor).Assembly;
			var catalog = new TypeCatalog(typeof(HookMonitor), vs.GetType("DevExpress.CodeRush.VisualStudio.VSEvents"),
				vs.GetType("DevExpress.CodeRush.VisualStudio.Services.VSGlobalKeyboardEventsService"));
			using (var container = new CompositionContainer(catalog)) {
				container.ComposeExportedValue<IVsServices>(null);
				IStartable[] startables = container.GetExportedValues<IStartable>().ToArray();
				HookMonitor monitor = startables.OfType<HookMonitor>().Single();
				Assert.Same(monitor, container.GetExportedValue<IMonitor>());
				Assert.Same(container.GetExportedValue<IVSEvents>(), monitor.VSEvents);
				Assert.Same(container.GetExportedValue<IGlobalKeyboardEventsService>(), monitor.GlobalKeyboardEventsService);
				Assert.Equal("HookMonitor", monitor.Name);
			}
		}
		/// <summary>Runs what the engine queues at once, in order.</summary>
		class Dispatcher : IDispatcherService {
			public TResult Invoke<TResult>(Func<TResult> callback) => callback();
			public void Invoke(Action action) => action();
			public void BeginInvoke(Action action) => action();
			public void InvokeInMainThreadIfNeeded(Action action) => action();
			public void BeginInvokeInMainThreadIfNeeded(Action action) => action();
			public System.Windows.Threading.DispatcherOperation InvokeAsync(Action action, System.Windows.Threading.DispatcherPriority priority) => throw new NotSupportedException();
		}
		/// <summary>The IDE's inline rename service as the wrapper finds it by reflection (the IDE's, not served).</summary>
		public class IdeInlineRename {
			public readonly List<string> Calls = new List<string>();
			public void StartInlineSession(Document document, TextSpan span, CancellationToken token) => Calls.Add("start " + document.Name + " " + span);
			internal Session ActiveSession { get; set; }
			public class Session {
				public bool? Committed;
				public void Commit(bool previewChanges) => Committed = previewChanges;
			}
		}

		/// <summary>
		/// The engine's inline rename over the IDE's (052's InlineRenameWrapper as the composition joins it): the IDE's
		/// session starts on the identifier, then the identifier is typed over with the new name in the active buffer;
		/// committing commits the IDE's active session without a preview.
		/// </summary>
		[Fact]
		public void InlineRenameStartsTheIdesSessionAndTypesTheNewName() {
			var buffer = new TextBuffer("class Customer { int id; }");
			new EditorTextModel.TextDocument("/src/Customer.cs", buffer);
			ITextBuffer crBuffer = buffer.ToCRTextDocument().TextBuffer;
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveTextBuffer()).Returns(crBuffer);
			var ide = new IdeInlineRename { ActiveSession = new IdeInlineRename.Session() };
			Document document = new AdhocWorkspace().AddProject("P", LanguageNames.CSharp).AddDocument("Customer.cs", "class Customer { int id; }");
			using (var container = new CompositionContainer(new TypeCatalog(typeof(HookMonitor).Assembly.GetType("DevExpress.CodeRush.VisualStudio.Wrappers.InlineRenameWrapper")))) {
				container.ComposeExportedValue<IDispatcherService>(new Dispatcher());
				container.ComposeExportedValue(context.Object);
				container.ComposeExportedValue<object>("Microsoft.CodeAnalysis.Editor.Implementation.InlineRename.InlineRenameService", ide);
				var rename = container.GetExportedValue<IInlineRenameWrapper>();
				rename.StartRenameSession(document, new TextSpan(6, 8), "Client", CancellationToken.None);
				Assert.Equal(new[] { "start Customer.cs [6..14)" }, ide.Calls);
				Assert.Equal("class Client { int id; }", crBuffer.GetText());
				rename.CommitActiveSession(CancellationToken.None);
				Assert.Equal(false, ide.ActiveSession.Committed);
				// A cancelled rename neither starts a session nor types.
				rename.StartRenameSession(document, new TextSpan(6, 6), "Other", new CancellationToken(true));
				Assert.Single(ide.Calls);
				Assert.Equal("class Client { int id; }", crBuffer.GetText());
			}
		}
		/// <summary>
		/// Where the IDE starts no session on the span (it can't rename there), the new name isn't typed either: typed
		/// over one occurrence alone it would break the code.
		/// </summary>
		[Fact]
		public void InlineRenameTypesNothingWhereTheIdeStartsNoSession() {
			var buffer = new TextBuffer("class Customer { int id; }");
			new EditorTextModel.TextDocument("/src/Customer.cs", buffer);
			ITextBuffer crBuffer = buffer.ToCRTextDocument().TextBuffer;
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveTextBuffer()).Returns(crBuffer);
			var ide = new IdeInlineRename();
			Document document = new AdhocWorkspace().AddProject("P", LanguageNames.CSharp).AddDocument("Customer.cs", "class Customer { int id; }");
			using (var container = new CompositionContainer(new TypeCatalog(typeof(HookMonitor).Assembly.GetType("DevExpress.CodeRush.VisualStudio.Wrappers.InlineRenameWrapper")))) {
				container.ComposeExportedValue<IDispatcherService>(new Dispatcher());
				container.ComposeExportedValue(context.Object);
				container.ComposeExportedValue<object>("Microsoft.CodeAnalysis.Editor.Implementation.InlineRename.InlineRenameService", ide);
				container.GetExportedValue<IInlineRenameWrapper>().StartRenameSession(document, new TextSpan(6, 8), "Client", CancellationToken.None);
				Assert.Single(ide.Calls);
				Assert.Equal("class Customer { int id; }", crBuffer.GetText());
			}
		}
		/// <summary>
		/// The engine's change-signature service (052's ChangeSignatureService as the composition joins it) applies a
		/// rewritten node to the active workspace, and a new solution's changed documents, each as its text changes;
		/// an unchanged solution changes nothing.
		/// </summary>
		[Fact]
		public void ChangeSignatureServiceAppliesANodeAndASolutionToTheActiveWorkspace() {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("P", LanguageNames.CSharp);
			Document document = workspace.AddDocument(project.Id, "A.cs", SourceText.From("class A { void Run(int x) { } }"));
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveProject()).Returns(() => workspace.CurrentSolution.Projects.Single());
			var workspaces = new Mock<IWorkspaceServices>();
			workspaces.Setup(w => w.GetActiveWorkspace()).Returns(workspace);
			using (var container = new CompositionContainer(new TypeCatalog(typeof(HookMonitor).Assembly.GetType("DevExpress.CodeRush.VisualStudio.Wrappers.ChangeSignatureService")))) {
				container.ComposeExportedValue(context.Object);
				container.ComposeExportedValue(workspaces.Object);
				container.ComposeExportedValue(new Mock<ITextDocumentServices>().Object);
				container.ComposeExportedValue<IDispatcherService>(new Dispatcher());
				var service = container.GetExportedValue<IChangeSignatureService>();
				string Text() => workspace.CurrentSolution.GetDocument(document.Id).GetTextAsync().Result.ToString();

				var root = workspace.CurrentSolution.GetDocument(document.Id).GetSyntaxRootAsync().Result;
				var parameter = root.DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.ParameterSyntax>().Single();
				Assert.True(service.ApplyNodeChanges(parameter, parameter.WithIdentifier(Microsoft.CodeAnalysis.CSharp.SyntaxFactory.Identifier("count"))));
				Assert.Equal("class A { void Run(int count) { } }", Text());

				Solution changed = workspace.CurrentSolution.WithDocumentText(document.Id, SourceText.From("class A { void Run() { } }"));
				Assert.True(service.ApplySolutionChanges(changed));
				Assert.Equal("class A { void Run() { } }", Text());
				Assert.False(service.ApplySolutionChanges(workspace.CurrentSolution));
			}
		}
	}
}

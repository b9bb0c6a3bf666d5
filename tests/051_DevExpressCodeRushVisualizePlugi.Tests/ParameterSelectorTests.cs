using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.VisualizePlugins.ParameterSelector;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace System.Runtime.CompilerServices {
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DevExpress.CodeRush.VisualizePlugins.Tests {
	static class WpfStandIn {
		/// <summary>
		/// WPF's PresentationCore and PresentationFramework, which Mono lacks (the parameter selector's picture and
		/// adornment name their types), are their stand-ins, handed in before any test loads the engine's assemblies.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void HandIn() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				string name = new AssemblyName(args.Name).Name;
				if (name != "PresentationCore" && name != "PresentationFramework")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}
	}

	public class ParameterSelectorTests {
		/// <summary>
		/// Starts the parameter selector, as the engine composes it, on the named parameter of the C# code (the dispatcher
		/// runs its work at once); each text it scrolls into view (the picked parameter with its neighbours: the end first,
		/// then the start) goes to <paramref name="scrolledTo"/>.
		/// </summary>
		static IParameterSelectorService StartSelector(string code, string parameterName, List<string> scrolledTo, int starts = 1) {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "P", "P", LanguageNames.CSharp,
				metadataReferences: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }));
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(code));
			SemanticModel model = document.GetSemanticModelAsync().Result;
			SyntaxNode parameter = model.SyntaxTree.GetRoot().DescendantNodes().OfType<ParameterSyntax>().Single(p => p.Identifier.Text == parameterName);

			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns("/src/C.cs");
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			var view = new Mock<ITextView> { DefaultValue = DefaultValue.Mock };
			view.Setup(v => v.TextBuffer).Returns(new EditorTextModel.TextBuffer(code).ToCRTextBuffer());
			view.Setup(v => v.TextDocument).Returns(textDocument.Object);
			int? end = null;
			view.Setup(v => v.MakeVisiblePosition(It.IsAny<int>())).Callback<int>(position => {
				if (end == null) {
					end = position;
					return;
				}
				scrolledTo.Add(code.Substring(position, end.Value - position));
				end = null;
			});

			Type serviceType = typeof(ParameterSelectorAdornmentModel).Assembly.GetType("DevExpress.CodeRush.VisualizePlugins.ParameterSelector.ParameterSelectorService");
			var container = new CompositionContainer(new TypeCatalog(serviceType));
			var dispatcher = new Mock<IDispatcherService>();
			dispatcher.Setup(d => d.BeginInvoke(It.IsAny<Action>())).Callback<Action>(action => action());
			container.ComposeExportedValue(dispatcher.Object);
			container.ComposeExportedValue("Editor", Mock.Of<IMouseEvents>());
			container.ComposeExportedValue(Mock.Of<IVSKeyboardEvents>());
			container.ComposeExportedValue<IFontAndColorServices>(null);
			container.ComposeExportedValue(Mock.Of<IFormattingOptionsService>());
			container.ComposeExportedValue(Mock.Of<ITextViewServices>());
			container.ComposeExportedValue<IEditorFeatures>(new EditorFeatures());
			container.ComposeExportedValue(Mock.Of<IWorkspaceServices>());
			IParameterSelectorService service = container.GetExportedValue<IParameterSelectorService>();
			for (int i = 0; i < starts; i++)
				service.Start(new ParameterSelectorContext { View = view.Object, Document = textDocument.Object, Model = model, TargetParameterOrArgument = parameter },
					new Mock<IParameterSelectorApplier>(MockBehavior.Strict).Object);
			return service;
		}

		[Fact]
		public void TheParameterSelectorPicksTheParameterAtTheCaretAndTheNextOnes() {
			var scrolledTo = new List<string>();
			IParameterSelectorService service = StartSelector("class C {\n  void M(int a, string b,\n    bool c, double d) { }\n}", "b", scrolledTo);
			Assert.True(service.IsActive);
			service.FocusNext();
			service.FocusNext();
			service.FocusNext();
			service.FocusPrevious();

			// From b (at the caret) to c, d, round to a, and back to d: each shown from its previous to its next parameter.
			Assert.Equal(new[] { "string b,\n    bool c, double d", "bool c, double d", "int a, string b", "bool c, double d" }, scrolledTo);
			// Nothing moved: accepting applies nothing (the applier is strict) and ends the selector.
			service.Accept();
			Assert.False(service.IsActive);
		}

		[Fact]
		public void TheParameterSelectorPicksOnlyParametersThatMayMove() {
			var scrolledTo = new List<string>();
			// The caret on a params array, which stays last; an optional parameter between a required one and the array has
			// nothing to trade places with.
			IParameterSelectorService service = StartSelector("static class C {\n  static void M(this string s, int a, int b, int c = 0, params int[] d) { }\n}", "d", scrolledTo);
			service.FocusNext();
			service.FocusNext();

			// The focus starts on a (the first that may move: not the extension's this), goes to b and round to a again, each shown
			// with its neighbours whether they may move or not.
			Assert.Equal(new[] { "int a, int b, int c = 0", "this string s, int a, int b" }, scrolledTo);
		}

		[Fact]
		public void StartingTheParameterSelectorAgainReplacesTheOpenOne() {
			var scrolledTo = new List<string>();
			IParameterSelectorService service = StartSelector("class C {\n  void M(int a, string b,\n    bool c, double d) { }\n}", "b", scrolledTo, starts: 2);
			Assert.True(service.IsActive);
			service.FocusNext();

			// The second selector works as the first did: from b to c, shown with its neighbours.
			Assert.Equal(new[] { "string b,\n    bool c, double d" }, scrolledTo);
		}
	}
}

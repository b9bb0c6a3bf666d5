using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using CoreTests;
using CR_ImportNamespace;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>The Import Namespace code provider, as the core asks and applies it, on C# open in the editor.</summary>
	public partial class ImportNamespaceTests {
		/// <summary>The editor and core, started once for the assembly, with the C# language, the source tree resolver and the text expansions.</summary>
		internal static void StartEditor() {
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
		}

		/// <summary>Raises an event of the IDE's solution events to the handlers the core added.</summary>
		static void RaiseSolutionEvent(string name, params object[] args) {
			InterfaceDouble events = (InterfaceDouble)RemotingServices.GetRealProxy(Core.Host.Answers["get_Events"]);
			InterfaceDouble source = (InterfaceDouble)RemotingServices.GetRealProxy(events.Answers["get_SolutionEvents"]);
			for (int i = 0; i < source.Calls.Count; i++)
				if (source.Calls[i].StartsWith("add_" + name + ":"))
					((Delegate)source.CallArgs[i][0]).DynamicInvoke(args);
		}

		/// <summary>
		/// Opens a solution of the IDE holding one C# project (for .NET Framework 4.8), whose
		/// references the provider reads and adds to; <paramref name="added"/> gets each reference added.
		/// </summary>
		static EnvDTE.Project OpenSolution(List<string> added) {
			InterfaceDouble references = new InterfaceDouble(typeof(VSLangProj.References));
			references.Handler = (name, args) => {
				if (name == "Find")
					return added.Any(path => Path.GetFileNameWithoutExtension(path) == (string)args[0]) ? new InterfaceDouble(typeof(VSLangProj.Reference)).GetTransparentProxy() : null;
				if (name != "Add")
					return null;
				added.Add((string)args[0]);
				InterfaceDouble reference = new InterfaceDouble(typeof(VSLangProj.Reference));
				reference.Answers["get_Name"] = Path.GetFileNameWithoutExtension((string)args[0]);
				return reference.GetTransparentProxy();
			};
			InterfaceDouble vsProject = new InterfaceDouble(typeof(VSLangProj.VSProject));
			vsProject.Answers["get_References"] = references.GetTransparentProxy();
			InterfaceDouble moniker = new InterfaceDouble(typeof(EnvDTE.Property));
			moniker.Answers["get_Value"] = ".NETFramework,Version=v4.8";
			InterfaceDouble properties = new InterfaceDouble(typeof(EnvDTE.Properties));
			properties.Handler = (name, args) => name == "Item" && "TargetFrameworkMoniker".Equals(args[0]) ? moniker.GetTransparentProxy() : null;
			InterfaceDouble project = new InterfaceDouble(typeof(EnvDTE.Project));
			project.Answers["get_Kind"] = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
			project.Answers["get_Name"] = "Shop";
			project.Answers["get_FileName"] = project.Answers["get_FullName"] = Path.Combine(Path.GetTempPath(), "Shop", "Shop.csproj");
			project.Answers["get_Object"] = vsProject.GetTransparentProxy();
			project.Answers["get_Properties"] = properties.GetTransparentProxy();
			InterfaceDouble projects = new InterfaceDouble(typeof(EnvDTE.Projects));
			projects.Handler = (name, args) => name == "GetEnumerator" ? new[] { project.GetTransparentProxy() }.GetEnumerator() : null;
			projects.Answers["get_Count"] = 1;
			InterfaceDouble solution = new InterfaceDouble(typeof(EnvDTE.Solution));
			solution.Answers["get_IsOpen"] = true;
			solution.Answers["get_Projects"] = projects.GetTransparentProxy();
			solution.Answers["get_FullName"] = solution.Answers["get_FileName"] = Path.Combine(Path.GetTempPath(), "Shop", "Shop.sln");
			Core.Host.Answers["get_Solution"] = solution.GetTransparentProxy();
			// The IDE's undo context, which the provider's edits are grouped in.
			bool undoOpen = false;
			InterfaceDouble undo = new InterfaceDouble(typeof(EnvDTE.UndoContext));
			undo.Handler = (name, args) => {
				if (name == "Open" || name == "Close")
					undoOpen = name == "Open";
				return name == "get_IsOpen" ? (object)undoOpen : null;
			};
			Core.Host.Answers["get_UndoContext"] = undo.GetTransparentProxy();
			RaiseSolutionEvent("Opened");
			RaiseSolutionEvent("ProjectAdded", project.GetTransparentProxy());
			return project.Get<EnvDTE.Project>();
		}

		[Fact]
		public void Provider_IsOfferedOnAnUnresolvedTypeName_AndAddsTheUsingAndTheReference() {
			StartEditor();
			string assembly = typeof(Assert).Assembly.Location;
			EnableWithCustomLocation(assembly);
			List<string> added = new List<string>();
			EnvDTE.Project project = OpenSolution(added);
			using (ImportNamespacePlugin plugIn = new ImportNamespacePlugin()) {
				plugIn.InitializePlugIn();
				EventNexus.OnZenmeRixLoaded(new ZenmeRixLoadedEventArgs());
				try {
					((ImportNamespace)ImportNamespace.Instance).TaskService.WaitForAllTasksProcessed();
					EditorDocument document = Editor.Open("Use.cs", "class C\n{\n  Assert a;\n  C b;\n}");
					// The file is the project's (the IDE's document knows its project item).
					InterfaceDouble item = new InterfaceDouble(typeof(EnvDTE.ProjectItem));
					item.Answers["get_ContainingProject"] = project;
					document.Document.On("get_ProjectItem", args => item.GetTransparentProxy());
					EventNexus.OnDocumentActivated(CodeRush.Documents.ActiveTextDocument);
					ContentProvider provider = CodeRush.CodeMod.Get("Import Namespace");

					document.SetCaret(4, 3);
					CodeRush.SmartTags.UpdateContext();
					Assert.Equal(RefactoringAvailability.NotAvailable, provider.GetAvailability());

					document.SetCaret(3, 5);
					CodeRush.SmartTags.UpdateContext();
					Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
					// A scan still running adds a placeholder with no tag, which is no choice.
					SubMenuItem choice = provider.GetSubMenuItems().Single(item => item.Tag != null);
					Assert.Equal("Xunit (xunit.assert.dll)", choice.Caption);
					provider.SetSelectedSubMenuItem(choice);
					provider.Execute();

					// The using line is written above the code. (The name itself is written again and the
					// old one deleted through edit points that text put in at them pushes on: the core
					// pushes them when the IDE's buffer tells it of the change, which the editor
					// stand-in does not, so the rest of the text is not compared here.)
					Assert.StartsWith("using Xunit; class C {", document.Code);
					Assert.Equal(new[] { Path.Combine(_Home, "symbols", Path.GetFileName(assembly)) }, added.ToArray());
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}
	}
}

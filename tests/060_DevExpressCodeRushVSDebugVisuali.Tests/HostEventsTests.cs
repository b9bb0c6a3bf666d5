using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.ZenmeRix.Interop;
using Xunit;

namespace VSDebugVisualizer.Tests {
	/// <summary>060's host events as the composition joins them to 052's IDE events: the debugger's commands that the
	/// IDE is about to execute, sorted into the engine's scope events.</summary>
	public class HostEventsTests {
		[Fact]
		public void HostEvents_SortTheDebuggerCommands_ByWhetherTheyLeaveTheScope() {
			var catalog = new TypeCatalog(
				typeof(DevExpress.CodeRush.VSDebugVisualizer.TextClassificationEngine).Assembly.GetType("DevExpress.CodeRush.VSDebugVisualizer.HostEvents", true),
				typeof(IVSEvents).Assembly.GetType("DevExpress.CodeRush.VisualStudio.VSEvents", true));
			var container = new CompositionContainer(catalog);
			IHostEvents hostEvents = container.GetExportedValue<IHostEvents>();
			IVSEvents vsEvents = container.GetExportedValue<IVSEvents>();
			var raised = new List<string>();
			hostEvents.CommandCausingLeaveScopeExecuting += (s, e) => raised.Add("leave");
			hostEvents.CommandNotCausingLeaveScopeExecuting += (s, e) => raised.Add("stay");
			hostEvents.SetNextStatementExecuting += (s, e) => raised.Add("next");
			hostEvents.Start();

			void Execute(string group, int id) => vsEvents.RaiseCommandExecuting(new CommandExecutingEventArgs(group, id, null, null, false));
			Execute(VisualStudioCommands.StandardCommandSet97, VisualStudioCommands.cmdidStepOut);
			Execute(VisualStudioCommands.StandardCommandSet97, VisualStudioCommands.cmdidStepOver);
			Execute(VisualStudioCommands.StandardCommandSet97, VisualStudioCommands.cmdidSetNextStatement);
			Execute(VisualStudioCommands.VsDebugCommandSet, VisualStudioCommands.cmdidWatchWindow);
			Execute(VisualStudioCommands.VsDebugCommandSet, VisualStudioCommands.cmdidInspectDataTips);
			// Not a debugger command: no event.
			Execute(VisualStudioCommands.StandardCommandSet97, VisualStudioCommands.cmdidCopy);
			Assert.Equal(new[] { "leave", "stay", "next", "leave", "stay" }, raised);

			hostEvents.Stop();
			Execute(VisualStudioCommands.StandardCommandSet97, VisualStudioCommands.cmdidStepOut);
			Assert.Equal(5, raised.Count);
		}

		// 030's engine as the composition joins it to 060's host events (the debugger, breakpoints, documents and output
		// are the test's): started, the IDE's set-next-statement command marks the scope as being left and a step
		// over marks it as kept; stopped, the commands no longer reach it.
		[Fact]
		public void TheEngineComposesWithTheHostEvents_AndFollowsTheDebuggerCommands() {
			Type engineType = typeof(IHostEvents).Assembly.GetType("DevExpress.CodeRush.DebugVisualizer.Core.DebugVisualizerEngine", true);
			var catalog = new TypeCatalog(engineType,
				typeof(DevExpress.CodeRush.VSDebugVisualizer.TextClassificationEngine).Assembly.GetType("DevExpress.CodeRush.VSDebugVisualizer.HostEvents", true),
				typeof(IVSEvents).Assembly.GetType("DevExpress.CodeRush.VisualStudio.VSEvents", true));
			var container = new CompositionContainer(catalog);
			container.ComposeExportedValue(new Moq.Mock<DevExpress.CodeRush.Platform.Debugger.IDebuggerEventsListener>().Object);
			container.ComposeExportedValue(new Moq.Mock<DevExpress.CodeRush.Platform.Debugger.IDebuggerServices>().Object);
			container.ComposeExportedValue(new Moq.Mock<DevExpress.CodeRush.Platform.Breakpoints.IBreakpointServices>().Object);
			container.ComposeExportedValue(new Moq.Mock<DevExpress.CodeAnalysis.Workspaces.IActiveContextServices>().Object);
			container.ComposeExportedValue(new Moq.Mock<DevExpress.CodeRush.TextEditor.ITextDocumentServices>().Object);
			container.ComposeExportedValue(new Moq.Mock<IDebugVisualizerOutput>().Object);
			IDebugVisualizerEngine engine = container.GetExportedValue<IDebugVisualizerEngine>();
			IVSEvents vsEvents = container.GetExportedValue<IVSEvents>();
			var leavingScope = engineType.GetField("leavingScope", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			void Execute(int id) => vsEvents.RaiseCommandExecuting(new CommandExecutingEventArgs(VisualStudioCommands.StandardCommandSet97, id, null, null, false));

			engine.Initialize();
			engine.StartAsync(false).Wait();
			Execute(VisualStudioCommands.cmdidSetNextStatement);
			Assert.True((bool)leavingScope.GetValue(engine));
			Execute(VisualStudioCommands.cmdidStepOver);
			Assert.False((bool)leavingScope.GetValue(engine));

			engine.Stop(true);
			Execute(VisualStudioCommands.cmdidSetNextStatement);
			Assert.False((bool)leavingScope.GetValue(engine));
		}
	}
}

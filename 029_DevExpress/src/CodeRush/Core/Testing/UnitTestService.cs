/*
 * Acts as a service named "UnitTestService" that forwards every call, property read and event
 * subscription to one static engine. The engine is assigned once through the Engine setter.
 * Reading Engine while it is null asks the loader to demand this service by name, logs an error if
 * that fails, and then returns whatever the field holds. Every member tolerates a null engine:
 * actions do nothing, queries return null, empty sequences or Pending, and subscriptions are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	internal class UnitTestService : Service, IUnitTestServiceEngine {
		#region Private fields...
		/// <summary>
		/// The field is static, so all UnitTestService instances share one engine.
		/// </summary>
		private static IUnitTestServiceEngine _Engine;
		#endregion

		internal UnitTestService() : base() {
		}

		#region Overriding overridable members...
		protected internal override string Name {
			get { return "UnitTestService"; }
		}
		#endregion

		internal static IUnitTestServiceEngine Engine {
			get {
				if (_Engine == null) {
					DemandResult result = CodeRush.LoaderEngine.DemandService("UnitTestService");
					// Failed is tested as a bit flag, so a result that combines Failed with other
					// flags still counts as a failure.
					if ((result & DemandResult.Failed) == DemandResult.Failed)
						Log.SendErrorWithStackTrace("Attempt to demand UnitTestService has failed.");
				}
				// This can still be null if demanding the service did not assign an engine.
				return _Engine;
			}
			set {
				// Only changes to or from null are allowed. Setting engine A, then null, then B
				// works, but setting B directly over A throws.
				if (_Engine != null && value != null)
					throw new InvalidOperationException("UnitTestService.Engine is already set.");
				_Engine = value;
			}
		}		

		public void Execute() {
			// Engine is read twice here, and each read of a null engine repeats the demand.
			if (Engine != null) Engine.Execute();
		}		

		public void Execute(IProjectElement project) {
			if (Engine != null) Engine.Execute(project);
		}		

		public void Execute(ITypeElement type) {
			if (Engine != null) Engine.Execute(type);
		}		

		public void Execute(INamespaceElement @namespace) {
			if (Engine != null) Engine.Execute(@namespace);
		}		

		public void Execute(IMemberElement method) {
			if (Engine != null) Engine.Execute(method);
		}		

		public void Execute(TestMethod method) {
			if (Engine != null) Engine.Execute(method);
		}		

		public void Execute(TestMethodCollection methods) {
			if (Engine != null) Engine.Execute(methods);
		}		

		public void Debug() {
			if (Engine != null) Engine.Debug();
		}		

		public void Debug(IProjectElement project) {
			if (Engine != null) Engine.Debug(project);
		}		

		public void Debug(ITypeElement type) {
			if (Engine != null) Engine.Debug(type);
		}		

		public void Debug(INamespaceElement @namespace) {
			if (Engine != null) Engine.Debug(@namespace);
		}		

		public void Debug(IMemberElement method) {
			if (Engine != null) Engine.Debug(method);
		}		

		public void Debug(TestMethod method) {
			if (Engine != null) Engine.Debug(method);
		}		

		public void Debug(TestMethodCollection methods) {
			if (Engine != null) Engine.Debug(methods);
		}

		public void AbortTestRun() {
			if (Engine != null) Engine.AbortTestRun();
		}		

		public IEnumerable<UnitTestProvider> GetProvidersForProject(IProjectElement project) {
			if (Engine != null) return Engine.GetProvidersForProject(project);

			// An empty sequence instead of null lets callers enumerate without a null check.
			return Enumerable.Empty<UnitTestProvider>();
		}		

		public TestMethodCollection Tests {
			get {
				return Engine == null ? null : Engine.Tests;
			}
		}

		public IEnumerable<UnitTestProvider> Providers {
			get {
				if (Engine != null) return Engine.Providers;

				return Enumerable.Empty<UnitTestProvider>();
			}
		}

		public TestServiceState ServiceState {
			get {
				if (Engine != null) return Engine.ServiceState;

				// Pending is reported whenever no engine exists yet.
				return TestServiceState.Pending;
			}
		}

		public ContextMenuItem CreateContextMenuItem() {
			return Engine == null ? null : Engine.CreateContextMenuItem();
		}

		#region Events
		/// <summary>
		/// A handler added while there is no engine is dropped and is not attached later when an
		/// engine appears, so it never fires.
		/// </summary>
		public event TestEmptyHandler CollectingTestsFinished {
			add {
				if (Engine == null) return;
				Engine.CollectingTestsFinished += value;
			}
			// A removal goes to the current engine, so a handler added to an earlier engine stays
			// on that engine.
			remove {
				if (Engine == null) return;
				Engine.CollectingTestsFinished -= value;
			}
		}

		public event TestEmptyHandler CollectingTestsStarted {
			add {
				if (Engine == null) return;
				Engine.CollectingTestsStarted += value;
			}
			remove {
				if (Engine == null) return;
				Engine.CollectingTestsStarted -= value;
			}
		}

		public event TestEmptyHandler ExecuteTestsFinished {
			add {
				if (Engine != null) Engine.ExecuteTestsFinished += value;
			}
			remove {
				if (Engine != null) Engine.ExecuteTestsFinished -= value;
			}
		}

		public event TestEmptyHandler ExecuteTestsStarted {
			add {
				if (Engine != null) Engine.ExecuteTestsStarted += value;
			}
			remove {
				if (Engine != null) Engine.ExecuteTestsStarted -= value;
			}
		}

		public event TestEmptyHandler TestsCleared {
			add {
				if (Engine != null) Engine.TestsCleared += value;
			}
			remove {
				if (Engine != null) Engine.TestsCleared -= value;
			}
		}

		public event TestsHandler TestsAdded {
			add {
				if (Engine != null) Engine.TestsAdded += value;
			}
			remove {
				if (Engine != null) Engine.TestsAdded -= value;
			}
		}

		public event TestsHandler TestsRemoved {
			add {
				if (Engine != null) Engine.TestsRemoved += value;
			}
			remove {
				if (Engine != null) Engine.TestsRemoved -= value;
			}
		}

		public event TestsHandler TestsReset {
			add {
				if (Engine != null) Engine.TestsReset += value;
			}
			remove {
				if (Engine != null) Engine.TestsReset -= value;
			}
		}

		public event TestHandler TestUpdated {
			add {
				if (Engine != null) Engine.TestUpdated += value;
			}
			remove {
				if (Engine != null) Engine.TestUpdated -= value;
			}
		}

		public event TestsHandler TestsExecuted {
			add {
				if (Engine != null) Engine.TestsExecuted += value;
			}
			remove {
				if (Engine != null) Engine.TestsExecuted -= value;
			}
		}

		public event TextOutputHandler ConsoleTextOutput {
			add {
				if (Engine != null) Engine.ConsoleTextOutput += value;
			}
			remove {
				if (Engine != null) Engine.ConsoleTextOutput -= value;
			}
		}

		public event TextOutputHandler ErrorTextOutput {
			add {
				if (Engine != null) Engine.ErrorTextOutput += value;
			}
			remove {
				if (Engine != null) Engine.ErrorTextOutput -= value;
			}
		}

		public event TestExecuteProgressChangedHandler TestExecuteProgressChanged {
			add {
				if (Engine != null) Engine.TestExecuteProgressChanged += value;
			}
			remove {
				if (Engine != null) Engine.TestExecuteProgressChanged -= value;
			}
		}

		public event SetupExternalProcessHandler SetupExternalProcess {
			add {
				if (Engine != null) Engine.SetupExternalProcess += value;
			}
			remove {
				if (Engine != null) Engine.SetupExternalProcess -= value;
			}
		}
		#endregion

		public string GetConsoleOutput() {
			// Returns null, not an empty string, when there is no engine.
			return Engine == null ? null : Engine.GetConsoleOutput();
		}

		public string GetErrorOutput() {
			return Engine == null ? null : Engine.GetErrorOutput();
		}

	}
}

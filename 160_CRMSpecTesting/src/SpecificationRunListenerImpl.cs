/*
 * Receives MSpec run callbacks and reports each finished test, with the project name, to the
 * IUnitTestExecuteListener. Contexts are looked up in the constructor's dictionary by the type
 * name from OnContextStart. Ordinary specifications are reported as they end. Results of behaviour
 * specifications that share one test name are buffered and reported as a single test once the name
 * changes, an ordinary specification ends, a context starts or ends, or the run ends.
 */
using System;
using System.Collections.Generic;
using Machine.Specifications;
using Machine.Specifications.Model;
using Machine.Specifications.Runner;
using Machine.Specifications.Runner.Impl;
using DevExpress.CodeRush.Core.Testing;
using MSpec = Machine.Specifications;

namespace CR_MSpecTesting {
	class SpecificationRunListenerImpl : ISpecificationRunListener {
		IUnitTestExecuteListener _Listener;
		string _Project;
		/// <summary>
		/// Contexts keyed by type full name. An entry is removed when its context ends.
		/// </summary>
		Dictionary<string, Context> _Dictionary;
		string _CurrentContextTypeName;
		/// <summary>
		/// Holds the open behaviour group: its test name, its context type and the results gathered
		/// so far. A group counts as open only with a name and at least one result. The type is not
		/// cleared but is reassigned whenever a new group opens.
		/// </summary>
		string _BehaviorSpecificationName, _BehaviorSpecificationType;
		List<TestResult> _BehaviorSpecificationResults;
		public SpecificationRunListenerImpl(IUnitTestExecuteListener listener, string project, Dictionary<string, Context> dictionary) {
			_Listener = listener;
			_Project = project;
			_Dictionary = dictionary;
		}
		void ClearBehaviorSpecification() {
			_BehaviorSpecificationResults = null;
			_BehaviorSpecificationName = null;
		}
		/// <summary>
		/// Copies the status and, when there is an exception, its message and stack trace. The
		/// other exception fields are left empty.
		/// </summary>
		public virtual TestResult TranslateTestResult(MSpec.Result result) {
			TestResult testResult = new TestResult(Helper.TranslateTestStatus(result));
			if(result.Exception != null) {
				testResult.SetStackTrace(result.Exception.StackTrace);
				testResult.SetExceptionFields(result.Exception.Message, result.Exception.StackTrace, string.Empty, string.Empty, string.Empty);
			}
			return testResult;
		}
		/// <summary>
		/// Behaviour specifications are skipped here because their results are reported through the
		/// group.
		/// </summary>
		void FinishSpecification(Specification specification, MSpec.Result result, Context context) {
			if(specification is BehaviorSpecification)
				return;
			NativeTestMethod method = Helper.GetNativeTestMethod(context, specification);
			if(method == null)
				return;
			TestResult testResult = TranslateTestResult(result);
			_Listener.TestExecuteFinished(method, testResult, _Project);
		}
		bool IsBehaviorStepValid() {
			return !string.IsNullOrEmpty(_BehaviorSpecificationName) && _BehaviorSpecificationResults != null && _BehaviorSpecificationResults.Count > 0;
		}
		/// <summary>
		/// A null specification, meaning the step is not a behaviour step, closes any open group. A
		/// step whose name differs from the open group's name closes that group before its own
		/// result is added.
		/// </summary>
		void FinishBehaviorStepIfNeeded(Context context, BehaviorSpecification specification, MSpec.Result result) {
			string fullName = null;
			if(specification == null) {
				FinishBehaviorStep();
			}
			else {
				if(IsBehaviorStepValid()) {
					fullName = Helper.GetTestFullName(context, specification);
					if(String.Compare(Helper.GetTestName(context, specification), _BehaviorSpecificationName) != 0)
						FinishBehaviorStep();
				}
			}
			AddBehaviorStepResult(context, specification, result, fullName);
		}
		/// <summary>
		/// A single result is returned as it is. Otherwise the parent takes the highest non-Ignored
		/// status in TestStatus ordering, starting from NotTested, and the first result's status
		/// also competes even when it is Ignored. All results become the parent's children.
		/// </summary>
		TestResult GetBehaviorStepResult() {
			if(_BehaviorSpecificationResults.Count == 1)
				return _BehaviorSpecificationResults[0];
			TestStatus status = TestStatus.NotTested;
			foreach(TestResult testResult in _BehaviorSpecificationResults) {
				if(testResult.Status != TestStatus.Ignored && testResult.Status > status)
					status = testResult.Status;
			}
			if(_BehaviorSpecificationResults[0].Status > status)
				status = _BehaviorSpecificationResults[0].Status;
			TestResult parentTestResult = new TestResult(status);
			parentTestResult.AddChildren(_BehaviorSpecificationResults);
			return parentTestResult;
		}
		/// <summary>
		/// Reports the open group under its context type and test name, then clears it. With no
		/// open group, it only clears.
		/// </summary>
		void FinishBehaviorStep() {
			if(!IsBehaviorStepValid()) {
				ClearBehaviorSpecification();
				return;
			}
			TestResult testResult = GetBehaviorStepResult();
			Context context = GetContext(_CurrentContextTypeName);
			NativeTestMethod method = new NativeTestMethod(_BehaviorSpecificationType, _BehaviorSpecificationName);
			_Listener.TestExecuteFinished(method, testResult, _Project);
			ClearBehaviorSpecification();
		}
		void AddBehaviorStepResult(Context context, BehaviorSpecification specification, MSpec.Result result, string testName) {
			if(context == null || specification == null || result == null)
				return;
			if(String.IsNullOrEmpty(testName))
				testName = Helper.GetTestFullName(context, specification);
			if(String.IsNullOrEmpty(testName)) {
				ClearBehaviorSpecification();
				return;
			}
			// A new test name starts a fresh group under the current context type. The same name
			// keeps adding to the open group.
			if(String.Compare(Helper.GetTestName(context, specification), _BehaviorSpecificationName) != 0) {
				ClearBehaviorSpecification();
				_BehaviorSpecificationName = Helper.GetTestName(context, specification);
				_BehaviorSpecificationType = context.Type.FullName;
				_BehaviorSpecificationResults = new List<TestResult>();
			}
			TestResult bsResult = TranslateTestResult(result);
			_BehaviorSpecificationResults.Add(bsResult);
		}
		protected IUnitTestExecuteListener Listener {
			get { return _Listener; }
		}
		Context GetContext(string contextTypeName) {
			Context context = null;
			if(_Dictionary.TryGetValue(contextTypeName, out context))
				return context;
			return null;
		}
		public virtual void OnAssemblyEnd(AssemblyInfo assembly) {
		}
		public void OnAssemblyStart(AssemblyInfo assembly) {
		}
		/// <summary>
		/// The group is flushed before the context's entry is removed and the current type name is
		/// reset.
		/// </summary>
		public virtual void OnContextEnd(ContextInfo context) {
			FinishBehaviorStep();
			_Dictionary.Remove(context.TypeName);
			_CurrentContextTypeName = null;
		}
		public void OnContextStart(ContextInfo context) {
			FinishBehaviorStep();
			_CurrentContextTypeName = context.TypeName;
		}
		public void OnFatalError(ExceptionResult exception) {
		}
		public void OnRunEnd() {
			FinishBehaviorStep();
		}
		public void OnRunStart() {
		}
		/// <summary>
		/// Callbacks outside a known context are ignored. The group step runs first, so a behaviour
		/// group that is still open is reported before the next ordinary specification's own
		/// result.
		/// </summary>
		public virtual void OnSpecificationEnd(SpecificationInfo specificationInfo, MSpec.Result result) {
			if(String.IsNullOrEmpty(_CurrentContextTypeName))
				return;
			Context context = GetContext(_CurrentContextTypeName);
			if(context == null)
				return;
			Specification specification = Helper.GetSpecification(context, specificationInfo);
			FinishBehaviorStepIfNeeded(context, specification as BehaviorSpecification, result);
			FinishSpecification(specification, result, context);
		}
		public void OnSpecificationStart(SpecificationInfo specification) {
		}
	}
}

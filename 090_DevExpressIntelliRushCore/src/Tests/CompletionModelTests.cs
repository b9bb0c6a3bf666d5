/*
 * NUnit tests drive a CompletionModel built over the first completion of a fixture-provided
 * completion set. They check that keyboard navigation moves the selected overload between two
 * overloads, that comparing overload sub-models gives a fixed ordering, and how names are split
 * into camel-case parts. Each navigation test repeats the same setup: build the view model, wrap
 * every completion in a TestCompletionModel, assign that dictionary to the selected completion
 * set, then give overloads to the first model. The overloads come from GetOverloads, where both
 * methods share one name and differ only in parameter count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.VisualStudio.Language.Intellisense;
using DevExpress.CodeRush.StructuralParser;
using NUnit.Framework;
using System;

namespace DevExpress.IntelliRush.Core.Tests {
	[TestFixture]
	public class CompletionModelTests : ViewModelTestFixture {
		/// <summary>
		/// Builds two overloads with the same name: the first takes one int parameter and the
		/// second adds a string, so they differ only in parameter count.
		/// </summary>
		IEnumerable<IMethod> GetOverloads() {
			TestMethod method1 = new TestMethod("method1");
			method1.AddParameter(new TestParameter() { TypeName = "int", Name = "p1" });

			TestMethod method2 = new TestMethod("method1");
			method2.AddParameter(new TestParameter() { TypeName = "int", Name = "p1" });
			method2.AddParameter(new TestParameter() { TypeName = "string", Name = "p2" });

			// List order matters: the tests treat First() as the one-parameter overload and Last()
			// as the two-parameter one.
			return new List<IMethod> { method1, method2 };
		}

		[Test]
		public void TestExecuteNavigationCommand_01() {
			CompletionSet completionSet = GetCompletionSet();
			IntelliRushViewModel intelliRushViewModel = GetIntelliRushViewModel(new List<CompletionSet>() { completionSet });

			CompletionSetViewModel completionSetViewModel = intelliRushViewModel.SelectedCompletionSet;
			// Each completion is wrapped in a TestCompletionModel keyed by the completion itself,
			// so a repeated Completion instance in the set would make Add throw.
			Dictionary<Completion, CompletionModel> completions = new Dictionary<Completion, CompletionModel>();
			foreach (Completion completion in completionSet.Completions) {
				completions.Add(completion, new TestCompletionModel(completionSetViewModel, completion));
			}
			intelliRushViewModel.SelectedCompletionSet.Completions = completions;
			CompletionModel model = intelliRushViewModel.SelectedCompletionSet.CompletionModels.First();

			var overloads = GetOverloads();
			// After SetOverloads the first overload is expected to be the selected item.
			model.SetOverloads(overloads, false);
			Assert.AreEqual(overloads.First(), (model.SelectedItem as SubCompletionModel).MethodElement);

			// With only two overloads, a single Down step moves from the first to the last.
			model.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Down);
			Assert.AreEqual(overloads.Last(), (model.SelectedItem as SubCompletionModel).MethodElement);
		}

		[Test]
		public void TestExecuteNavigationCommand_02() {
			CompletionSet completionSet = GetCompletionSet();
			IntelliRushViewModel intelliRushViewModel = GetIntelliRushViewModel(new List<CompletionSet>() { completionSet });

			CompletionSetViewModel completionSetViewModel = intelliRushViewModel.SelectedCompletionSet;
			Dictionary<Completion, CompletionModel> completions = new Dictionary<Completion, CompletionModel>();
			foreach (Completion completion in completionSet.Completions) {
				completions.Add(completion, new TestCompletionModel(completionSetViewModel, completion));
			}
			intelliRushViewModel.SelectedCompletionSet.Completions = completions;
			CompletionModel model = intelliRushViewModel.SelectedCompletionSet.CompletionModels.First();

			var overloads = GetOverloads();
			model.SetOverloads(overloads, false);

			model.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Down);
			Assert.AreEqual(overloads.Last(), (model.SelectedItem as SubCompletionModel).MethodElement);

			// Up brings the selection back to the first, so navigation is checked in both
			// directions.
			model.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Up);
			Assert.AreEqual(overloads.First(), (model.SelectedItem as SubCompletionModel).MethodElement);
		}

		[Test]
		public void TestExecuteNavigationCommand_03() {
			CompletionSet completionSet = GetCompletionSet();
			IntelliRushViewModel intelliRushViewModel = GetIntelliRushViewModel(new List<CompletionSet>() { completionSet });

			CompletionSetViewModel completionSetViewModel = intelliRushViewModel.SelectedCompletionSet;
			Dictionary<Completion, CompletionModel> completions = new Dictionary<Completion, CompletionModel>();
			foreach (Completion completion in completionSet.Completions) {
				completions.Add(completion, new TestCompletionModel(completionSetViewModel, completion));
			}
			intelliRushViewModel.SelectedCompletionSet.Completions = completions;
			CompletionModel model = intelliRushViewModel.SelectedCompletionSet.CompletionModels.First();

			var overloads = GetOverloads();
			model.SetOverloads(overloads, false);

			// With only two items a PageDown lands on the last one, and the following PageUp
			// returns to the first.
			model.ExecuteNavigationCommand(IntelliRushKeyboardCommand.PageDown);
			Assert.AreEqual(overloads.Last(), (model.SelectedItem as SubCompletionModel).MethodElement);

			model.ExecuteNavigationCommand(IntelliRushKeyboardCommand.PageUp);
			Assert.AreEqual(overloads.First(), (model.SelectedItem as SubCompletionModel).MethodElement);
		}

		[Test]
		public void TestExecuteNavigationCommand_04() {
			CompletionSet completionSet = GetCompletionSet();
			IntelliRushViewModel intelliRushViewModel = GetIntelliRushViewModel(new List<CompletionSet>() { completionSet });

			CompletionSetViewModel completionSetViewModel = intelliRushViewModel.SelectedCompletionSet;
			Dictionary<Completion, CompletionModel> completions = new Dictionary<Completion, CompletionModel>();
			foreach (Completion completion in completionSet.Completions) {
				completions.Add(completion, new TestCompletionModel(completionSetViewModel, completion));
			}
			intelliRushViewModel.SelectedCompletionSet.Completions = completions;
			CompletionModel model = intelliRushViewModel.SelectedCompletionSet.CompletionModels.First();

			var overloads = GetOverloads();
			model.SetOverloads(overloads, false);
			Assert.AreEqual(overloads.First(), (model.SelectedItem as SubCompletionModel).MethodElement);

			// The flag is set before sending End, so this test covers only the case where
			// HandleHomeEnd is true.
			completionSetViewModel.Context.HandleHomeEnd = true;
			model.ExecuteNavigationCommand(IntelliRushKeyboardCommand.End);
			Assert.AreEqual(overloads.Last(), (model.SelectedItem as SubCompletionModel).MethodElement);
		}

		[Test]
		public void TestOverridesComparison_01() {
			CompletionSet completionSet = GetCompletionSet();
			IntelliRushViewModel intelliRushViewModel = GetIntelliRushViewModel(new List<CompletionSet>() { completionSet });

			TestCompletionModel model = new TestCompletionModel(intelliRushViewModel.SelectedCompletionSet, completionSet.Completions.First());
			// Select is lazy, so each First() or Last() call enumerates again and builds fresh
			// SubCompletionModel objects over newly created methods.
			var subModels = GetOverloads().Select(x => new SubCompletionModel(model, x));

			// Expected -1: the one-parameter overload sorts before the two-parameter one.
			int comparison = model.OverridesComparison(subModels.First(), subModels.Last());
			Assert.AreEqual(-1, comparison);
		}

		[Test]
		public void TestOverridesComparison_02() {
			CompletionSet completionSet = GetCompletionSet();
			IntelliRushViewModel intelliRushViewModel = GetIntelliRushViewModel(new List<CompletionSet>() { completionSet });

			TestCompletionModel model = new TestCompletionModel(intelliRushViewModel.SelectedCompletionSet, completionSet.Completions.First());
			var subModels = GetOverloads().Select(x => new SubCompletionModel(model, x));

			// Swapping the arguments gives 1, the mirror of the previous test.
			int comparison = model.OverridesComparison(subModels.Last(), subModels.First());
			Assert.AreEqual(1, comparison);
		}

		/// <summary>
		/// Checks the count first, then each part in order, so an extra or missing part fails
		/// before any text comparison.
		/// </summary>
		void AssertCamelCaseParts(string text, params string[] expectedParts) {
			List<string> parts = CompletionModel.GetCamelCaseParts(text);
			Assert.AreEqual(expectedParts.Length, parts.Count);

			for (int i = 0; i < parts.Count; i++)
				Assert.AreEqual(expectedParts[i], parts[i]);
		}

		[Test]
		public void TestGetCamelCaseParts() {
			AssertCamelCaseParts("String", "String");
			AssertCamelCaseParts("ToString", "To", "String");
			// Consecutive capitals each start a new part, and a leading lowercase run is kept as
			// its own part, as "oSt" shows.
			AssertCamelCaseParts("ADU", "A", "D", "U");
			AssertCamelCaseParts("oSt", "o", "St");
			// A trailing single capital becomes a one-letter part.
			AssertCamelCaseParts("ToStringF", "To", "String", "F");
		}
	}
}

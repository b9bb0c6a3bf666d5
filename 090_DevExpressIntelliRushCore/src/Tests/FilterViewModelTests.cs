/*
 * NUnit tests check that FilterViewModel's Show and Hide switch its WPF Visibility and the shared
 * context's Filter.IsShow flag together, and that SetNewFilter maps a key to a completion-type
 * filter. A new view model starts collapsed, with the filter hidden and set to CompletionType.All.
 */
using System.Collections.Generic;
using NUnit.Framework;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows.Input;
using System.Windows;

namespace DevExpress.IntelliRush.Core.Tests {
	[TestFixture]
	public class FilterViewModelTests : ViewModelTestFixture {
		[Test]
		public void TestShow_01() {
			List<CompletionSet> completionSets = GetCompletionSets();
			FilterViewModel filterViewModel = GetIntelliRushViewModel(completionSets).FilterModel;

			Assert.AreEqual(Visibility.Collapsed, filterViewModel.Visibility);
			Assert.AreEqual(false, filterViewModel.Context.Filter.IsShow);

			filterViewModel.Show();

			Assert.AreEqual(Visibility.Visible, filterViewModel.Visibility);
			Assert.AreEqual(true, filterViewModel.Context.Filter.IsShow);
		}

		[Test]
		public void TestHide_01() {
			List<CompletionSet> completionSets = GetCompletionSets();
			FilterViewModel filterViewModel = GetIntelliRushViewModel(completionSets).FilterModel;
			// Show is called first so that Hide is tested starting from the visible state.
			filterViewModel.Show();

			Assert.AreEqual(Visibility.Visible, filterViewModel.Visibility);
			Assert.AreEqual(true, filterViewModel.Context.Filter.IsShow);

			filterViewModel.Hide();

			Assert.AreEqual(Visibility.Collapsed, filterViewModel.Visibility);
			Assert.AreEqual(false, filterViewModel.Context.Filter.IsShow);
		}

		[Test]
		public void TestSetNewFilter_01() {
			List<CompletionSet> completionSets = GetCompletionSets();
			FilterViewModel filterViewModel = GetIntelliRushViewModel(completionSets).FilterModel;
			// Structs are enabled before pressing S, so this covers S selecting Struct only when
			// that flag is true.
			filterViewModel.StructsAvailable = true;

			Assert.AreEqual(CompletionType.All, filterViewModel.Context.Filter.Value);

			bool isSuccess = filterViewModel.SetNewFilter(Key.S);

			Assert.AreEqual(true, isSuccess);
			Assert.AreEqual(CompletionType.Struct, filterViewModel.Context.Filter.Value);
		}

		[Test]
		public void TestSetNewFilter_02() {
			List<CompletionSet> completionSets = GetCompletionSets();
			FilterViewModel filterViewModel = GetIntelliRushViewModel(completionSets).FilterModel;

			Assert.AreEqual(CompletionType.All, filterViewModel.Context.Filter.Value);

			// Y selects no filter here, so SetNewFilter reports false and the filter stays All.
			bool isSuccess = filterViewModel.SetNewFilter(Key.Y);

			Assert.AreEqual(false, isSuccess);
			Assert.AreEqual(CompletionType.All, filterViewModel.Context.Filter.Value);
		}
	}
}

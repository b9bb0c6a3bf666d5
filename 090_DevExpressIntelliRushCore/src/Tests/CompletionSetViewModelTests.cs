/*
 * Checks how a completion-set view model reacts to activation, keyboard commands and selection
 * moves. Each test builds its view models through helpers inherited from ViewModelTestFixture. It
 * sets up state either through IsActive or by writing SelectionStatus on the underlying
 * CompletionSet, then calls one method and asserts on IsActive, View, the session flags or
 * SelectedItem. The navigation tests rely on SelectedItem following the CompletionSet's
 * SelectionStatus, which the assertion right after each setup step confirms before any command
 * runs.
 */
using NUnit.Framework;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core.Tests {
    [TestFixture]
    public class CompletionSetViewModelTests : ViewModelTestFixture {
        [Test]
        public void TestIsActive_01(){
            var completionSets = GetCompletionSets();
            var viewModel = GetIntelliRushViewModel(completionSets);

            var completionSetViewModel1 = viewModel.CompletionSets.First();
            var completionSetViewModel2 = viewModel.CompletionSets.Skip(1).First();

            // The first set view model is expected to start active, and the second inactive, as
            // TestIsActive_02 checks.
            Assert.AreEqual(true, completionSetViewModel1.IsActive);
            Assert.AreEqual(2, completionSetViewModel1.Completions.Count);

            // Deactivating is expected to drop View to null while keeping both completions, so the
            // item list outlives the view.
            completionSetViewModel1.IsActive = false;
            Assert.AreEqual(false, completionSetViewModel1.IsActive);
            Assert.IsNull(completionSetViewModel1.View);
            Assert.AreEqual(2, completionSetViewModel1.Completions.Count);
        }
        [Test]
        public void TestIsActive_02() {
            var completionSets = GetCompletionSets();
            var viewModel = GetIntelliRushViewModel(completionSets);

            var completionSetViewModel1 = viewModel.CompletionSets.First();
            var completionSetViewModel2 = viewModel.CompletionSets.Skip(1).First();

            Assert.AreEqual(false, completionSetViewModel2.IsActive);

            // Activating a set that started inactive is expected to create its View, which was
            // absent before.
            completionSetViewModel2.IsActive = true;
            Assert.AreEqual(true, completionSetViewModel2.IsActive);
            Assert.IsNotNull(completionSetViewModel2.View);
        }
        [Test]
        public void TestExecuteKeyboardCommand_01(){
            var completionSetViewModel1 = GetCompletionSetViewModel("All");
            var completion = completionSetViewModel1.Context.Intellisense.Session;
            Assert.AreEqual(false, completion.IsDismissed);

            // Escape is passed with an empty text argument; the test expects the key to be
            // reported handled and the session marked dismissed.
            var handled = completionSetViewModel1.ExecuteKeyboardCommand(IntelliRushKeyboardCommand.Escape, "");
            Assert.AreEqual(true, handled);
            Assert.AreEqual(true, completion.IsDismissed);
        }

        [Test]
        public void TestExecuteKeyboardCommand_02() {
            var completionSetViewModel1 = GetCompletionSetViewModel("All");
            var session = completionSetViewModel1.Context.Intellisense.Session;
            // Start is called first so the later IsStarted check shows that Commit ended a running
            // session, not one that never started.
            session.Start();
            // Marking the last completion as selected and unique gives Commit a definite item to
            // act on.
            completionSetViewModel1.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (completionSetViewModel1.CompletionSet.Completions.Last(), true, true);
            Assert.AreEqual(true, session.IsStarted);

            // With null as the text argument, Commit is expected to report the key as handled.
            var handled = completionSetViewModel1.ExecuteKeyboardCommand(IntelliRushKeyboardCommand.Commit, null);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(false, session.IsStarted);
        }

        [Test]
        public void TestExecuteKeyboardCommand_03() {
            var completionSetViewModel1 = GetCompletionSetViewModel("All");
            var session = completionSetViewModel1.Context.Intellisense.Session;
            session.Start();
            completionSetViewModel1.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (completionSetViewModel1.CompletionSet.Completions.Last(), true, true);
            Assert.AreEqual(true, session.IsStarted);

            // Compared with the null case above, a "." argument flips the returned value to false,
            // yet the session is still expected to end.
            var handled = completionSetViewModel1.ExecuteKeyboardCommand(IntelliRushKeyboardCommand.Commit, ".");
            Assert.AreEqual(false, handled);
            Assert.AreEqual(false, session.IsStarted);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_01(){
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            // The second argument is true, so item2 counts as selected; from there Up is expected
            // to land on item1.
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item2.OriginalCompletion, true, true);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);

            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Up);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_02(){
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            // Here item2 is only highlighted, not selected (second argument false); the test
            // expects Up to leave item2 in place while still reporting handled.
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item2.OriginalCompletion, false, true);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);

            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Up);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_03(){
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item1.OriginalCompletion, true, true);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);

            // From a selected item1, Down is expected to move to item2.
            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Down);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_04() {
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            // As in test 02, an unselected current item is expected to absorb the move, so Down
            // keeps item1 and still reports handled.
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item1.OriginalCompletion, false, true);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);

            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Down);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_05() {
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item1.OriginalCompletion, true, true);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);

            // PageDown from a selected item1 is expected to reach item2.
            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.PageDown);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_06() {
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            // Unlike Up in test 02, PageUp from an unselected item2 is expected to move to item1.
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item2.OriginalCompletion, false, true);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);

            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.PageUp);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_07() {
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item1.OriginalCompletion, false, true);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);
            // HandleHomeEnd is switched on before the command so the view model takes Home; Home
            // on item1 is expected to keep item1 and report handled.
            completionSetViewModel.Context.HandleHomeEnd = true; 

            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.Home);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);
        }
        [Test]
        public void TestExecuteExecuteNavigationCommand_08() {
            var completionSetViewModel = GetCompletionSetViewModel("All");
            var item1 = completionSetViewModel.CompletionModels.First();
            var item2 = completionSetViewModel.CompletionModels.Last();
            completionSetViewModel.CompletionSet.SelectionStatus = new CompletionSelectionStatus
                (item1.OriginalCompletion, false, true);
            Assert.AreEqual(item1, completionSetViewModel.SelectedItem);
            // With HandleHomeEnd on, End is expected to jump from item1 to item2, the last model.
            completionSetViewModel.Context.HandleHomeEnd = true;

            var handled = completionSetViewModel.ExecuteNavigationCommand(IntelliRushKeyboardCommand.End);
            Assert.AreEqual(true, handled);
            Assert.AreEqual(item2, completionSetViewModel.SelectedItem);
        }
    }
}

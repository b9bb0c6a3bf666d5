/*
 * Checks how IntelliRushViewModel takes its state from a session and a registered context. Tests
 * wire a DesignTimeCompletionSession into a TestIntelliRushSessionContext and register that
 * context as a service on a new view model. They then check three things: that
 * SelectedCompletionSet is filled only once Session is assigned, that choosing a set makes it the
 * only active one, and that CurrentText is pulled from the editor service only when
 * UpdateCurrentText runs.
 */
using NUnit.Framework;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core.Tests {
    [TestFixture]
    public class IntelliRushViewModelTests : ViewModelTestFixture {
        [Test]
        public void TestSetSession_01() {
            var completionSet = GetCompletionSet();
            DesignTimeCompletionSession session = new DesignTimeCompletionSession(new[] { completionSet });
            var context = new TestIntelliRushSessionContext(session);
            var viewModel = new IntelliRushViewModel();
            viewModel.RegisterService(context);
            
            // Registering the context alone is expected to leave SelectedCompletionSet null; only
            // the Session assignment fills it.
            Assert.IsNull(viewModel.SelectedCompletionSet);
            viewModel.Session = session;
            Assert.IsNotNull(viewModel.SelectedCompletionSet);
        }
        [Test]
        public void TestSetSelectedCompletionSet_01() {
            var completionSets = GetCompletionSets();
            IntelliRushViewModel viewModel = GetIntelliRushViewModel(completionSets);

            var completionSetViewModel1 = viewModel.CompletionSets.First();
            var completionSetViewModel2 = viewModel.CompletionSets.Skip(1).First();
            Assert.AreEqual(completionSetViewModel1, viewModel.SelectedCompletionSet);
            Assert.AreEqual(true, completionSetViewModel1.IsActive);
            Assert.AreEqual(false, completionSetViewModel2.IsActive);

            // Changing the selection is expected to deactivate the old set and activate the new
            // one in the same step.
            viewModel.SelectedCompletionSet = completionSetViewModel2;
            Assert.AreEqual(completionSetViewModel2, viewModel.SelectedCompletionSet);
            Assert.AreEqual(false, completionSetViewModel1.IsActive);
            Assert.AreEqual(true, completionSetViewModel2.IsActive);
            
        }
        [Test]
        public void TestUpdateCurrentText_01() {
            var completionSet = GetCompletionSet();
            DesignTimeCompletionSession session = new DesignTimeCompletionSession(new[] { completionSet });
            var context = new TestIntelliRushSessionContext(session);
            var viewModel = new IntelliRushViewModel();
            viewModel.RegisterService(context);

            // The test editor only stores this text, and the view model is expected to keep null
            // until UpdateCurrentText copies it over.
            context.Editor.CurrentText = "Te";
            Assert.AreEqual(null, viewModel.CurrentText);
            viewModel.UpdateCurrentText();
            Assert.AreEqual(context.Editor.CurrentText, viewModel.CurrentText);
        }

    }
}

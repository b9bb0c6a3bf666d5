using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;

namespace CR_UnitTestRunner
{
    public partial class TestsBackgroundSearcher
    {
        /// <summary>
        /// Searches one queued scope, on the worker thread, for the tests the providers of its project find, and
        /// reports them for the scope: all the tests of a file (its partial types' other files are queued too),
        /// of a fixture, or the one test of a member in a fixture. A scope of a project no provider supports
        /// reports none, so the tests it had are dropped.
        /// </summary>
        private void ProcessItemAsync(QueueItem item)
        {
            if (item == null || item.Element == null)
                return;

            AddFromPartialClasses(item);

            TestMethodCollection tests = new TestMethodCollection();
            UnitTestProvider[] providers = _UnitService.GetProviderForProjects(item.Project);
            if (providers != null && providers.Length > 0)
            {
                // the snapshot of the element, which the editor's thread doesn't change under the search
                IElement scope = item.LiteElement;
                if (scope is ITypeElement)
                    CollectTestMethods(providers, (ITypeElement)scope, null, tests, string.Empty);
                else if (scope is IMemberElement)
                {
                    UnitTestProvider provider;
                    ITypeElement fixture = GetParentFixture(scope, providers, out provider);
                    if (fixture != null)
                        CollectTestMethods(provider, (IMemberElement)scope, fixture, scope.FirstFile, tests);
                }
                else
                    CollectTestMethods(providers, scope, tests);
            }

            OnScopeChecked(item.Element, tests);
        }
    }
}

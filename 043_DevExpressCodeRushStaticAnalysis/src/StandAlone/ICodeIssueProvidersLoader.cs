/*
 * Declares a contract for obtaining a sequence of code issue providers, leaving where they come
 * from to each implementation.
 */
namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;

    public interface ICodeIssueProvidersLoader {
        IEnumerable<CodeIssueProvider> GetCodeIssueProviders();
    }
}

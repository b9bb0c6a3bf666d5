/*
 * Finds the methods for a name and a completion type, and maps completion strings to the Roslyn
 * type symbols that go with them.
 */
using Microsoft.CodeAnalysis;
using System.Collections.Generic;

using DevExpress.CodeRush.Foundation.CodeCompletion;

namespace DevExpress.CodeRush.Intellisense {
    public interface IOverloadSearcher {
        IEnumerable<IMethod> GetOverloads(string name, CompletionType type);
        IDictionary<string, IEnumerable<ITypeSymbol>> GetCompletionTypeMap(IEnumerable<string> completions);
    }
}

/*
 * Declares a source that returns a sequence of assembly paths.
 */
using System.Collections.Generic;

namespace CR_ImportNamespace.CustomImplementation {
    public interface IAssemblyPathProvider {
        IEnumerable<string> GetPaths();
    }
}

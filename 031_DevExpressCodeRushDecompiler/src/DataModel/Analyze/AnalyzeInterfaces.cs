/*
 * Contracts for analysis: a scope provider supplies the options and the assemblies to search, and
 * an analyzable item builds its analysis tree row from such a provider.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public struct AnalyzeOptions {
        /// <summary>
        /// Left unset, this field is false, as for any bool field in a struct.
        /// </summary>
        public bool BaseAndDerivedTypesOnly;
    }

    public interface IAnalyzeItem {
        IMetadataScopeProvider Provider { get; }
        IEnumerable<IAssemblyItem> Scope { get; }
    }

    public interface IMetadataScopeProvider {
        AnalyzeOptions Options { get; }
        IEnumerable<IAssemblyItem> Scope { get; }
    }

    public interface ISupportAnalyze {
        IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider);
    }
}

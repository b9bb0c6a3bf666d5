/*
 * Describes a discovered method: its identity, declaring types, assembly and file, and the source
 * sequence points and IL branch points that carry its coverage, with operations to reset coverage
 * and assign an ID.
 */
using CR_ContinuousTesting.Profiling.Injection;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
namespace CR_ContinuousTesting.Core
{
    /// <summary>
    /// Required to get offset and id
    /// </summary>
    public struct ILBranchPoint
    {
        /// <summary>
        /// Identifier of this branch point.
        /// </summary>
        public int ID;
        /// <summary>
        /// Offset of this branch point within the method.
        /// </summary>
        public int Offset;
    }
    public interface IMethodInfo : IHasProfilingKey
    {
        int ID { get; }
        int Token { get; }
        string Name { get; }
        string TypeName { get; }
        string[] ParentTypes { get; }
        string NamespaceName { get; }
        string AssemblyName { get; }
        string FilePath { get; }
        string[] ParameterTypes { get; }

        SequencePoint[] Sequences { get; }
        /// <summary>
        /// The coverage engine matches the caret line against this span's start and end lines.
        /// </summary>
        TextRange SequencesSpan { get; }
        ILBranchPoint[] Branches { get; }

        // Other

        IEnumerable<SequencePoint> CoverableSequences { get; }
        void ClearCoverage();
        void SetID(int id);
    }
}

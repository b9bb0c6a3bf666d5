/*
 * Describes one instrumented method: its identity, source file, parameter types, sequence points
 * and IL branches. The constructor stores these and then derives two values in order. First it
 * gets SequencesSpan from the coverable points, then a ProfilingKey by hashing a string built from
 * the identity fields and that span. Coverage state lives on the SequencePoint objects, and
 * ClearCoverage resets it. ID is assigned afterwards through SetID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DevExpress.CodeRush.StructuralParser;

namespace CR_ContinuousTesting.Core
{
    public class MethodInfo : IMethodInfo, IHasProfilingKey
    {
        public int ID { get; private set; }
        public int Token { get; private set; }
        public string Name { get; private set; }
        public string TypeName { get; private set; }
        public string[] ParentTypes { get; private set; }
        public string NamespaceName { get; private set; }
        public string AssemblyName { get; private set; }
        public string FilePath { get; private set; }
        public string[] ParameterTypes { get; private set; }
        public SequencePoint[] Sequences { get; private set; }
        public TextRange SequencesSpan { get; private set; }

        public ILBranchPoint[] Branches { get; set; }

        public IEnumerable<SequencePoint> CoverableSequences
        {
            get
            {
                if (Sequences == null)
                {
                    return null;
                }
                // The filter runs again on each read and is not cached, so changes to a point's
                // IsCoverable show up at once.
                return Sequences.Where(s => s.IsCoverable);
            }
        }


        public MethodInfo(int token, string name, string typeName, string[] parentTypes, string namespaceName, string assemblyName, string filePath, string[] parameterTypes, 
            SequencePoint[] sequences, ILBranchPoint[] branches)
        {
            Token = token;
            Name = name;
            TypeName = typeName;
            ParentTypes = parentTypes;
            NamespaceName = namespaceName;
            AssemblyName = assemblyName;
            FilePath = filePath;
            ParameterTypes = parameterTypes;
            Sequences = sequences;
            Branches = branches;

            // The span must be set before the key is computed, because GetProfilingKeyString
            // includes SequencesSpan.
            SequencesSpan = GetSequencesSpan(CoverableSequences);
            ProfilingKey = GetProfilingKey();
        }


        private TextRange GetSequencesSpan(IEnumerable<SequencePoint> sequences)
        {
            if (sequences == null || sequences.Count() == 0)
            {
                // With no coverable points the span is the default TextRange, and that value still
                // goes into the profiling key.
                return default(TextRange);
            }

            List<SequencePoint> list = sequences.ToList();
            // Sorted by start row, start column, end row, end column. Points (5,9)-(5,20) and
            // (3,1)-(3,10) give the span (3,1)-(5,20).
            list.Sort(SequencePoint.SequenceComparison);

            SequencePoint first = list.FirstOrDefault();
            // The end comes from the point that sorts last by its start, not from the largest end
            // position.
            SequencePoint last = list.LastOrDefault();
            return new TextRange(
                new TextPoint(first.StartRow, first.StartColumn),
                new TextPoint(last.EndRow, last.EndColumn)
                );
        }


        private string GetProfilingKeyString()
        {
            StringBuilder sb = new StringBuilder();
            // The fields are joined with no separator. A null FilePath or an empty parameter list
            // adds nothing, and ID and Branches are not part of the key.
            sb.Append(Name);
            sb.Append(TypeName);
            sb.Append(NamespaceName);
            sb.Append(AssemblyName);
            if (FilePath != null)
            {
                sb.Append(FilePath);    
            }

            if (ParameterTypes != null && ParameterTypes.Length != 0)
            {
                sb.Append(string.Join(",", ParameterTypes));
            }

            sb.Append(SequencesSpan.ToString());
            return sb.ToString();
        }

        private string GetProfilingKey()
        {
            // The key is MurMurHash3.ComputeHash of that string. Methods with the same identity
            // and span get the same key, whatever ID they are given.
            return MurMurHash3.ComputeHash(GetProfilingKeyString());
        }


        public void ClearCoverage()
        {
            if (CoverableSequences == null)
            {
                return;
            }

            foreach (SequencePoint point in CoverableSequences)
            {
                // Only coverable points are reset; points outside CoverableSequences keep their
                // IsCovered value.
                point.IsCovered = false;
            }
        }

        public void SetID(int id)
        {
            // The ID can be changed after construction and does not affect ProfilingKey.
            ID = id;    
        }

        public string ProfilingKey { get; private set; }
    }
}

/*
 * Represents a node in the coverage tree and keeps its covered and total sequence counts, either
 * for one method or for a grouping level such as a project, namespace or type. Method nodes are
 * built from an IMethodInfo. Through GetRootTrees they give the model one chain of assembly,
 * namespace, parent-type and type ParentNodes to hang under. AddStates and RemoveStates apply a
 * count delta to the node and then recursively to every node in ParentNodes, so count changes made
 * through them reach all ancestors. SetInfo moves a node to new info by taking its old counts out
 * of the ancestors before adding the new ones.
 */
using CR_ContinuousTesting.Core;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public class CoverageNode : HierarchyNode<CoverageNode>, INotifyPropertyChanged
    {
        protected string name;
        private readonly CoverageNodeKind kind;
        private const string ProjectIcon   = "Project.png";
        private const string NamespaceIcon = "Namespace.png";
        private const string TypeIcon      = "Class.png";
        private const string MethodIcon    = "Method.png";
        private readonly string icon;
        private CoverageState state;

        public CoverageNodeKind Kind => kind;
        public CoverageState State => state;
        public IMethodInfo Info { get; private set; }

        public virtual string Name => name;
        public override string Icon => icon;
        public override bool RemoveOnZeroChildren => false;

        /// <summary>
        /// A method node starts with zero covered sequences and a total equal to its coverable
        /// sequence count, so info must not be null here.
        /// </summary>
        public CoverageNode(IMethodInfo info) : this(info, CoverageNodeKind.Method, 0, info.CoverableSequences.Count()) { }

        /// <summary>
        /// Grouping nodes have no info, so GetName yields null and the subclass sets the name
        /// itself.
        /// </summary>
        protected CoverageNode(CoverageNodeKind kind) : this(null, kind, 0, 0) { }

        private CoverageNode(IMethodInfo info, CoverageNodeKind kind, int covered, int total)
        {
            this.Info = info;
            this.kind = kind;
            name = GetName(info);
            icon = GetIcon(kind);
            state = new CoverageState(covered, total);
        }

        /// <summary>
        /// Produces names like "Run(int, string)" from the name and the joined parameter types;
        /// with no parameters, or a null array, it is just "Run".
        /// </summary>
        private string GetName(IMethodInfo info)
        {
            if (info == null)
                return null;

            var builder = new StringBuilder();
            builder.Append(info.Name);
            if (info.ParameterTypes != null && info.ParameterTypes.Length > 0)
                builder.AppendFormat("({0})", string.Join(", ", info.ParameterTypes));

            return GlobalStringStorage.Intern(builder.ToString());
        }

        /// <summary>
        /// Any kind outside these four cases gets a null icon.
        /// </summary>
        private string GetIcon(CoverageNodeKind kind)
        {
            switch (kind)
            {
                case CoverageNodeKind.Method:
                    return MethodIcon;
                case CoverageNodeKind.Type:
                    return TypeIcon;
                case CoverageNodeKind.Namespace:
                    return NamespaceIcon;
                case CoverageNodeKind.Project:
                    return ProjectIcon;
            }
            return null;
        }

        /// <summary>
        /// Nodes without info sort before nodes with info, and two info-less nodes compare equal;
        /// otherwise nodes order by the start of their sequence span.
        /// </summary>
        private int MethodInfoComparison(CoverageNode node1, CoverageNode node2)
        {
            bool isNull1 = node1 == null || node1.Info == null;
            bool isNull2 = node2 == null || node2.Info == null;
            if (isNull1 && isNull2)
                return 0;
            if (isNull1)
                return -1;
            if (isNull2)
                return 1;
            
            TextPoint start1 = node1.Info.SequencesSpan.Start;
            TextPoint start2 = node2.Info.SequencesSpan.Start;
            return start1.CompareTo(start2);
        }

        /// <summary>
        /// Sorts a copy so the visible order of Children is left untouched, then returns the
        /// earliest-positioned child that has a file path, or null if there is none.
        /// </summary>
        private IMethodInfo GetFirstInfo()
        {
            if (Children == null)
                return null;
            var children = new List<CoverageNode>(Children);
            children.Sort(MethodInfoComparison);
            CoverageNode firstMethodNode = children.FirstOrDefault(n => n.Info != null && !string.IsNullOrEmpty(n.Info.FilePath));
            return firstMethodNode == null ? null : firstMethodNode.Info;
        }

        /// <summary>
        /// Yields the chain in the order assembly, namespace, each entry of ParentTypes in its
        /// given order, then the type itself; empty names are skipped, which shortens the chain.
        /// </summary>
        private IEnumerable<CoverageNode> GetParentNodes(IGroupMode groupMode)
        {
            if (!string.IsNullOrEmpty(Info.AssemblyName))
                yield return new ParentNode(Info.AssemblyName, CoverageNodeKind.Project);
            if (!string.IsNullOrEmpty(Info.NamespaceName))
                yield return new ParentNode(Info.NamespaceName, CoverageNodeKind.Namespace);
            foreach (string parentName in Info.ParentTypes)
            {
                if (!string.IsNullOrEmpty(parentName))
                    yield return new ParentNode(parentName, CoverageNodeKind.Type);
            }
            if (!string.IsNullOrEmpty(Info.TypeName))
                yield return new ParentNode(Info.TypeName, CoverageNodeKind.Type);
        }

        /// <summary>
        /// A coverage node always belongs to exactly one chain.
        /// </summary>
        protected override IEnumerable<IEnumerable<CoverageNode>> GetRootTrees(IGroupMode groupMode)
        {
            yield return GetParentNodes(groupMode);
        }

        /// <summary>
        /// Recurses upward, so each ancestor raises its own State change as well.
        /// </summary>
        public void RemoveStates(CoverageState delta)
        {
            state = state - delta;
            OnPropertyChanged("State");
            foreach (var parent in this.ParentNodes)
                parent.RemoveStates(delta);
        }

        public void AddStates(CoverageState delta)
        {
            state = state + delta;
            OnPropertyChanged("State");
            foreach (var parent in this.ParentNodes)
                parent.AddStates(delta);
        }

        /// <summary>
        /// Matches on kind and a case-sensitive name, so a namespace and a type with the same name
        /// stay separate nodes.
        /// </summary>
        public override bool EqualsTo(CoverageNode node)
        {
            if (kind != node.kind)
                return false;
            return string.Compare(name, node.name, false, CultureInfo.CurrentCulture) == 0;
        }

        /// <summary>
        /// Sorting uses the name only and ignores kind.
        /// </summary>
        public override int CompareTo(CoverageNode other)
        {
            return string.Compare(name, other.name);
        }

        /// <summary>
        /// A type node stands for its earliest child method, while namespace and project nodes
        /// return null.
        /// </summary>
        public IMethodInfo GetMethodInfo()
        {
            if (kind == CoverageNodeKind.Method)
                return Info;
            if (kind == CoverageNodeKind.Type)
                return GetFirstInfo();
            return null;
        }

        /// <summary>
        /// The old counts must be taken from the ancestors before the state is replaced; otherwise
        /// they would keep the stale totals. The covered count resets to zero.
        /// </summary>
        public void SetInfo(IMethodInfo info)
        {
            foreach (var parent in ParentNodes)
                parent.RemoveStates(State);
            Info = info;
            this.state = new CoverageState(0, info.CoverableSequences.Count());
            foreach (var parent in ParentNodes)
                parent.AddStates(State);
            OnPropertyChanged("State");
        }
    }
}

/*
 * Builds and maintains a tree that mirrors one expression and its sub-expressions for display in
 * the editor. Each node keeps its expression's evaluation result, an optional visual info created
 * through an IVisualInfoFactory, and the tracking-span locations of the side-effect calls still
 * attributed to it (epseCode). Constructing the root builds the whole node tree at once.
 * EvaluateAsync evaluates the expression and then walks the tree: it formats each value, rebuilds
 * children under conditions, prunes side-effect locations and recreates visual info. Expand and
 * Collapse toggle State.IsExpanded and adjust levels, and VisualInfoChanged handlers are attached
 * to a whole subtree through StartTrackingVisualInfoChanges.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
    /// <summary>
    /// The children array is sized once in the constructor and never resized. Its slots can be
    /// null, so every walk over children skips nulls.
    /// </summary>
    [DebuggerDisplay("{Expression.SourceCode}")]
    public class ExpressionTreeNode : IDisposable, IAnimationAware, IVisualInfoOwner, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached event args, reused for every IsVisible and Focus notification instead of
        /// allocating new ones.
        /// </summary>
        static readonly PropertyChangedEventArgs isVisibleChanged = new PropertyChangedEventArgs(nameof(IsVisible));
        static readonly PropertyChangedEventArgs focusChanged = new PropertyChangedEventArgs(nameof(Focus));
        readonly ITextBuffer buffer;
        /// <summary>
        /// Side-effect call locations that still belong to this node. IsPure is true when this
        /// array is empty. ClearSideEffect shrinks it, and it is emptied once the expression is
        /// fully evaluated.
        /// </summary>
        ElementLocationWithModel<SideEffectCallModel>[] epseCode;
        /// <summary>
        /// Null until first created. RemoveVisualInfoCore replaces it with an empty placeholder
        /// rather than null, so checks tell apart "never created", "empty" and "populated".
        /// </summary>
        ElementVisualInfo visualInfo;
        /// <summary>
        /// Filled by UpdateVisualInfoTree and passed to the factory on every CreateVisualInfoCore.
        /// Visual info made before the first evaluation receives the default values.
        /// </summary>
        FormattableString formattableValue;
        object additionalData;
        int level;
        ExpressionTreeNode[] children;
        /// <summary>
        /// Snapshot taken by RemoveChildren. CreateChildrenCore reuses its nodes by ExpressionInfo
        /// reference, and VisualInfoTree drains the leftovers and then resets it to null.
        /// </summary>
        ExpressionTreeNode[] removedChildren;

        internal ExpressionTreeNode(ITextBuffer buffer, ExpressionTreeNode parent, ExpressionInfo expression)
        {
            this.buffer = buffer;
            Parent = parent;
            Expression = expression;
            // The root gets 1 and each child gets its parent's Level + 1, but nested top nodes are
            // pinned at 2. Example: root 1, child 2, grandchild 3, and a nested top node under
            // that grandchild is 2.
            Level = IsNestedTopNode ? 2 : NestingLevel;

            // Allocated only for a positive count, so leaves report HasChildren as false. The
            // count is a maximum, so trailing slots may stay null.
            var subExpressionCount = expression.MaxSubExpressionsCount();
            if(subExpressionCount > 0)
                children = new ExpressionTreeNode[subExpressionCount];
            State = new ExpressionTreeNodeState { Focus = ExpressionTreeNodeFocus.NotFocused };
            // Forwards focus changes on the shared state object as a PropertyChanged for Focus.
            State.FocusChanged += State_FocusChanged;

            // Reuses the parent's location object when the span matches exactly, so parent and
            // child share one instance. Otherwise a new tracking span is created over the call.
            var epseCode = new List<ElementLocationWithModel<SideEffectCallModel>>();
            foreach(var exp in expression.SideEffectCalls)
            {
                var epseLocation = parent?.FindEpseLocation(exp);
                epseCode.Add(epseLocation ?? new ElementLocationWithModel<SideEffectCallModel>(buffer.CreateTrackingSpan(exp.ExpressionSpan, true)));
            }
            // Must be assigned before CreateChildrenCore, because each child's constructor calls
            // this node's FindEpseLocation, which iterates this array.
            this.epseCode = epseCode.ToArray();
            Location = new ExpressionTreeNodeLocation(buffer, expression.Span, expression.Lines, expression.ReferencedVariable);

            // Each child's constructor builds its own subtree in turn, so the whole tree exists
            // once the root is built. No visual info is created here.
            CreateChildrenCore();

            if(Parent != null)
            {
                // Parent changes to CanDisplayChildren can change IsVisible; the parent removes
                // this subscription when it drops this node.
                Parent.State.CanDisplayChildrenChanged += ParentState_CanDisplayChildrenChanged;
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IVisualInfoOwner
        public event EventHandler VisualInfoChanged;
        /// <summary>
        /// Attaches the same handler to this node and to every existing descendant, so one
        /// subscriber hears changes anywhere below. StopTrackingVisualInfoChanges must receive the
        /// same delegate to undo it.
        /// </summary>
        internal void StartTrackingVisualInfoChanges(EventHandler visualInfoChanged)
        {
            VisualInfoChanged += visualInfoChanged;
            if(!HasChildren)
                return;
            foreach(var child in children)
                child?.StartTrackingVisualInfoChanges(visualInfoChanged);
        }

        internal void StopTrackingVisualInfoChanges(EventHandler visualInfoChanged)
        {
            VisualInfoChanged -= visualInfoChanged;
            if(!HasChildren)
                return;
            foreach(var child in children)
                child?.StopTrackingVisualInfoChanges(visualInfoChanged);
        }
        #endregion

        #region Properties
        public int Level
        {
            get => level;
            // Pushes the new level into an existing adornment, so a relevelled node redraws
            // without its visual info being recreated.
            set
            {
                if(Level == value)
                    return;
                level = value;
                if(VisualInfo?.ValueAdornment != null)
                    VisualInfo.ValueAdornment.Level = value;
            }
        }
        /// <summary>
        /// Uses the parent's Level, not its NestingLevel, so a nested top node restarts depth for
        /// its descendants. Example: a nested top node at Level 2 under a Level 4 parent gives its
        /// children 3.
        /// </summary>
        public int NestingLevel
        {
            get
            {
                if(Parent == null)
                    return 1;
                return Parent.Level + 1;
            }
        }
        /// <summary>
        /// Always false for the root, because the root has no parent.
        /// </summary>
        public bool IsNestedTopNode => Parent != null && Expression.IsValidNestedTopExpression;
        /// <summary>
        /// True whenever the array was allocated, even if every slot is currently null.
        /// </summary>
        public bool HasChildren => children?.Length > 0;
        public ExpressionInfo Expression { get; }
        public TextSpan Span => Location.Span;
        public LinePositionSpan LineSpan => Location.LineSpan;
        /// <summary>
        /// Animation is keyed to the last line of the node's span.
        /// </summary>
        int IAnimationAware.Line => Location.LineSpan.End.Line;
        internal ExpressionTreeNodeLocation Location { get; }
        public IEnumerable<ITrackingSpan> LineSpans => Location.LineSpans;
        public bool IsMultiline => Location.LineCount > 1;
        public bool CanBeVisualized => Location.LineCount > 0;
        public bool CanChangeValue => Expression.CanChangeValue;
        public bool IsEvaluated => Expression.Evaluation.HasValue;
        public bool EvaluatedWithError => Expression.Evaluation.IsError;
        public bool EvaluationThrewException => Expression.Evaluation.ThrewException;
        public string EvaluatedType => Expression.Evaluation.Type;
        public string EvaluatedValue => Expression.Evaluation.Value;
        public bool IsEvaluatedValueModified => Expression.Evaluation.IsModified;
        public bool EvaluationWaitingForSecondPhase => Expression.Evaluation.WaitingForSecondPhase;
        public bool EvaluationDependsOnParent => Expression.Evaluation.DependsOnParent;
        public bool IsBooleanTrueValue => Expression.Evaluation.IsBooleanTrueValue;
        public bool IsBooleanFalseValue => Expression.Evaluation.IsBooleanFalseValue;
        public bool IsCondition => Expression.IsCondition;
        public bool IsLiteral => Expression.IsPrimitiveLiteral;
        public BooleanConclusiveness BooleanConclusive => Expression.BooleanConclusive;
        public string SourceCode => Expression.SourceCode;
        public bool IsPure => epseCode.Length == 0;
        public ElementVisualInfo VisualInfo => visualInfo;
        /// <summary>
        /// Yields this node's info, then the emptied infos of removed children that no current
        /// child replaces, then each live child's subtree. Enumeration has a side effect: removed
        /// children are emptied and forgotten, so a second enumeration no longer yields them.
        /// </summary>
        public IEnumerable<ElementVisualInfo> VisualInfoTree
        {
            get
            {
                if(VisualInfo != null)
                    yield return VisualInfo;
                if(removedChildren != null)
                {
                    foreach(var removedChild in removedChildren)
                    {
                        if(removedChild == null)
                            continue;
                        // A current child at the same span already supplies the info for that
                        // region, so the removed node is left alone.
                        if(children.Any(c => c?.Span == removedChild.Span))
                            continue;
                        removedChild.RemoveVisualInfoTree();
                        foreach(var visualInfo in removedChild.VisualInfoTree)
                            yield return visualInfo;
                    }
                    removedChildren = null;
                }
                if(!HasChildren)
                    yield break;
                foreach(var child in children)
                {
                    if(child == null)
                        continue;
                    foreach(var visualInfo in child.VisualInfoTree)
                        yield return visualInfo;
                }
            }
        }
        internal ExpressionTreeNodeState State { get; }
        public ExpressionTreeNodeFocus Focus { get => State.Focus; set => State.Focus = value; }
        public bool IsExpanded => State.IsExpanded;
        bool IAnimationAware.WaitingForLineTransformation { get => State.WaitingForLineAnimation; set => State.WaitingForLineAnimation = value; }
        /// <summary>
        /// Focusable needs only an adornment. IsVisible additionally requires that adornment to
        /// report itself visible.
        /// </summary>
        public bool IsFocusable => VisualInfo?.ValueAdornment != null;
        public bool IsVisible => VisualInfo?.ValueAdornment?.IsVisible == true;
        public ExpressionTreeNode Parent { get; }
        public ExpressionTreeNode TopParent
        {
            get
            {
                var parent = this;
                while(parent.Parent != null)
                    parent = parent.Parent;
                return parent;
            }
        }
        #endregion

        /// <summary>
        /// True when the given node is any ancestor, not only the direct parent. It walks upward
        /// until a match or the root. Passed null, it reaches the root and returns true.
        /// </summary>
        public bool HasAsParent(ExpressionTreeNode parent)
        {
            var child = this;
            while(child.Parent != null && !ReferenceEquals(child.Parent, parent))
                child = child.Parent;
            return ReferenceEquals(child.Parent, parent);
        }

        /// <summary>
        /// Keeps the array length but nulls every slot. The old nodes are copied to removedChildren
        /// and lose this node's current VisualInfoChanged delegate, so CreateChildrenCore can reuse
        /// them.
        /// </summary>
        private void RemoveChildren()
        {
            if(!HasChildren)
                return;
            removedChildren = new ExpressionTreeNode[children.Length];
            children.CopyTo(removedChildren, 0);
            for(int i = 0; i < children.Length; i++)
            {
                removedChildren[i]?.StopTrackingVisualInfoChanges(VisualInfoChanged);
                children[i] = null;
            }
        }

        /// <summary>
        /// Fills slots from index 0 with the sub-expressions inside this node's span. A removed
        /// node whose Expression is the same reference is reused with its visual info and state
        /// intact; otherwise a new node is built. Returns false only for leaves.
        /// </summary>
        private bool CreateChildrenCore()
        {
            if(!HasChildren)
                return false;
            var subExpressions = Expression.SubExpressions.Where(s => Span.Contains(s.Span)).ToArray();
            for(int i = 0; i < subExpressions.Length; i++)
            {
                var subExpressionInfo = subExpressions[i];
                var child = removedChildren?.FirstOrDefault(n => ReferenceEquals(n?.Expression, subExpressionInfo)) ?? new ExpressionTreeNode(buffer, this, subExpressionInfo);
                children[i] = child;
                child.StartTrackingVisualInfoChanges(VisualInfoChanged);
            }
            // Removed nodes that were not reused stop listening to this node's CanDisplayChildren
            // changes.
            if(removedChildren != null)
            {
                foreach(var removedChild in removedChildren)
                {
                    if(removedChild != null && Array.IndexOf(children, removedChild) < 0)
                        State.CanDisplayChildrenChanged -= removedChild.ParentState_CanDisplayChildrenChanged;
                }
            }
            return true;
        }

        /// <summary>
        /// After a rebuild of an expanded node, visual info is created for children not yet
        /// visible. If any old child existed, this node's own info is rebuilt too.
        /// </summary>
        private void CreateChildren(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if(CreateChildrenCore() && IsExpanded)
            {
                for(int i = 0; i < children.Length; i++)
                {
                    if(children[i] != null && !children[i].IsVisible)
                        children[i].CreateVisualInfo(visualInfoFactory, optionsProvider);
                }
            }
            if(removedChildren?.FirstOrDefault(c => c != null) != null)
                UpdateVisualInfo(visualInfoFactory, optionsProvider);
        }

        /// <summary>
        /// Pre-order visit; the action runs on a node before its children.
        /// </summary>
        public void Accept(Action<ExpressionTreeNode> action)
        {
            action(this);
            if(!HasChildren)
                return;
            foreach(var child in children)
                child?.Accept(action);
        }

        /// <summary>
        /// The action always runs on the node; checkChildren decides afterwards whether its subtree
        /// is visited.
        /// </summary>
        public void Accept(Action<ExpressionTreeNode> action, Func<ExpressionTreeNode, bool> checkChildren)
        {
            action(this);
            if(!HasChildren || !checkChildren(this))
                return;
            foreach(var child in children)
                child?.Accept(action, checkChildren);
        }

        /// <summary>
        /// Pre-order search: returns the first match, testing a node before any of its descendants.
        /// </summary>
        public ExpressionTreeNode FindNode(Func<ExpressionTreeNode, bool> predicate)
        {
            if(predicate(this))
                return this;
            if(!HasChildren)
                return null;
            foreach(var child in children)
            {
                var node = child?.FindNode(predicate);
                if(node != null)
                    return node;
            }
            return null;
        }

        public ExpressionTreeNode FindNode(Func<ExpressionTreeNode, bool> predicate, Func<ExpressionTreeNode, bool> checkChildren)
        {
            if(predicate(this))
                return this;
            if(!HasChildren || !checkChildren(this))
                return null;
            foreach(var child in children)
            {
                var node = child?.FindNode(predicate, checkChildren);
                if(node != null)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Post-order search: children are tried before the node itself. If both a node and its
        /// child match, the child is returned.
        /// </summary>
        public ExpressionTreeNode FindLeafNode(Func<ExpressionTreeNode, bool> predicate)
        {
            if(HasChildren)
            {
                foreach(var child in children)
                {
                    var node = child?.FindLeafNode(predicate);
                    if(node != null)
                        return node;
                }
            }
            if(predicate(this))
                return this;
            return null;
        }

        public IEnumerable<ExpressionTreeNode> GetChildren()
        {
            if(!HasChildren)
                yield break;
            foreach(var child in children)
                if(child != null)
                    yield return child;
        }

        /// <summary>
        /// Returns only children that currently have an adornment, skipping null slots.
        /// </summary>
        public IEnumerable<ExpressionTreeNode> GetFocusableChildren()
        {
            if(!HasChildren)
                yield break;
            foreach(var child in children.Where(c => c?.IsFocusable == true))
                yield return child;
        }

        /// <summary>
        /// Only drops the visual info reference.
        /// </summary>
        public void Dispose()
        {
            visualInfo = null;
        }

        /// <summary>
        /// Nested top children are only relevelled; the other children get visual info, which is a
        /// no-op if theirs is already populated. Nested top nodes deeper in each child's subtree
        /// move to Level + 1. Returns true, and marks the node expanded, only when at least one
        /// slot is non-null.
        /// </summary>
        public bool Expand(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if(!HasChildren)
                return false;
            bool hasVisibleChild = false;
            foreach(var child in children)
            {
                if(child != null)
                {
                    hasVisibleChild = true;
                    if(child.IsNestedTopNode)
                        child.Level = Level + 1;
                    else
                        child.CreateVisualInfo(visualInfoFactory, optionsProvider);
                    child.MoveNestedTopNodes(Level + 1);
                }
            }
            State.IsExpanded = hasVisibleChild;
            OnVisualInfoChanged(EventArgs.Empty);
            return hasVisibleChild;
        }

        /// <summary>
        /// Recurses through the entire subtree, including below other nested top nodes, setting
        /// each nested top node's Level to the same value.
        /// </summary>
        private void MoveNestedTopNodes(int newLevel)
        {
            if(!HasChildren)
                return;
            foreach(var child in children)
            {
                if(child != null)
                {
                    if(child.IsNestedTopNode)
                        child.Level = newLevel;
                    child.MoveNestedTopNodes(newLevel);
                }
            }
        }

        /// <summary>
        /// Recurses only into visible children, and resets visible nested top children to
        /// collapsedLevel + 1. Example: with collapsedLevel 1, such a child moves to 2.
        /// </summary>
        public void Collapse(int collapsedLevel)
        {
            if(!HasChildren)
                return;
            foreach(var child in children.Where(n => n != null && n.IsVisible))
            {
                child.Collapse(collapsedLevel);
                if(child.IsNestedTopNode && child.Level != collapsedLevel + 1)
                    child.Level = collapsedLevel + 1;
            }
            State.IsExpanded = false;
            OnVisualInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Creates info when it is null or an empty placeholder; already populated info is left as
        /// is.
        /// </summary>
        public void CreateVisualInfo(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if(VisualInfo?.IsEmpty == false)
                return;
            CreateVisualInfoCore(visualInfoFactory, optionsProvider);
            OnVisualInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Skipped when the info is null or already empty, so no change event fires in those cases.
        /// </summary>
        public void RemoveVisualInfo()
        {
            if(VisualInfo?.IsEmpty != false)
                return;
            RemoveVisualInfoCore();
            OnVisualInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Stops at a node whose info is null or empty without descending. Descendants of such a
        /// node keep their visual info.
        /// </summary>
        public void RemoveVisualInfoTree()
        {
            if(VisualInfo?.IsEmpty != false)
                return;
            RemoveVisualInfoCore();
            if(HasChildren)
            {
                foreach(var child in children)
                    child?.RemoveVisualInfoTree();
            }
            OnVisualInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Applies only to visible nodes. It discards the old info and creates a new one, so the
        /// latest formatted value and side-effect locations take effect.
        /// </summary>
        public void UpdateVisualInfo(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if(!IsVisible)
                return;
            visualInfo = null;
            CreateVisualInfoCore(visualInfoFactory, optionsProvider);
            OnVisualInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Copies evaluation results from the node in the other tree at the same location. The copy
        /// is applied only when the spans match exactly.
        /// </summary>
        public void UpdateNodeValues(ExpressionTree existingTree)
        {
            if(CanBeVisualized)
                CopyValueFrom(existingTree.GetNodeFor(Location));
            if(!HasChildren)
                return;
            foreach(var child in children)
                child?.UpdateNodeValues(existingTree);
        }

        private void CopyValueFrom(ExpressionTreeNode node)
        {
            if(node == null || node.Span != Span)
                return;
            Expression.Evaluation.Initialize(node.Expression.Evaluation);
        }

        /// <summary>
        /// Formats the value and additional data first, because UpdateVisualInfo below passes them
        /// to the factory. Children are processed one after another, after this node.
        /// </summary>
        private async Task UpdateVisualInfoTree(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider, IExpressionEvaluator evaluator)
        {
            formattableValue = await visualInfoFactory.FormatEvaluatedValue(evaluator, Expression, Expression.Evaluation, BooleanConclusive != BooleanConclusiveness.None).ConfigureAwait(false);
            additionalData = await visualInfoFactory.GetAdditionalData(Expression.Evaluation).ConfigureAwait(false);
            // A condition node rebuilds its parent's children from the parent's SubExpressions.
            // Nodes whose ExpressionInfo is unchanged are reused.
            if(IsCondition && Parent != null)
            {
                Parent.RemoveChildren();
                Parent.CreateChildren(visualInfoFactory, optionsProvider);
            }
            if(Expression.Evaluation.IsFullyEvaluated && epseCode.Length > 0)
                epseCode = Enumerable.Empty<ElementLocationWithModel<SideEffectCallModel>>().ToArray();
            // Drops side-effect locations that lie inside the part of the expression that was not
            // evaluated.
            ClearSideEffect(Expression.UnevaluatedSpan);
            // A pure, successful child removes the parent's locations that fall inside its span.
            // Those can be the same objects the child obtained through FindEpseLocation.
            if(IsPure && !EvaluatedWithError && !EvaluationThrewException)
                Parent?.ClearSideEffect(Span);
            UpdateVisualInfo(visualInfoFactory, optionsProvider);
            if(!HasChildren)
                return;
            foreach(var child in children)
            {
                if(child != null)
                    await child.UpdateVisualInfoTree(visualInfoFactory, optionsProvider, evaluator).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Evaluates the whole expression once at this node, then refreshes the visual tree below
        /// it. ManualRefresh adds Recalculate, and CurrentStatementLeave adds UseParallelSpinWait,
        /// to the base side-effect and real-value options.
        /// </summary>
        public async Task EvaluateAsync(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider, IExpressionEvaluator evaluator, ICodeGenerator codeGenerator, ISymbolCache cache, EvaluateExpressionReason reason, IDebugVisualizerOutput output)
        {
            output?.WriteEvaluationAttempt(reason);
            var options = EvaluationOptions.EvaluateWithSideEffect | EvaluationOptions.CalculateRealValue;
            if(reason == EvaluateExpressionReason.ManualRefresh)
                options |= EvaluationOptions.Recalculate;
            if(reason == EvaluateExpressionReason.CurrentStatementLeave)
                options |= EvaluationOptions.UseParallelSpinWait;
            await Expression.EvaluateAsync(evaluator, codeGenerator, cache, options).ConfigureAwait(false);
            await UpdateVisualInfoTree(visualInfoFactory, optionsProvider, evaluator).ConfigureAwait(true);
        }

        /// <summary>
        /// Removes every location lying entirely inside span. Example: span [10,30) removes a
        /// location at [12,20) but keeps one at [5,40). The early return avoids building a new
        /// array when nothing matches.
        /// </summary>
        public void ClearSideEffect(TextSpan span)
        {
            if(!epseCode.Any(decor => span.Contains(decor.Span)))
                return;
            List<ElementLocationWithModel<SideEffectCallModel>> newEpseCode = new List<ElementLocationWithModel<SideEffectCallModel>>(epseCode.Length);
            foreach(var loc in epseCode)
            {
                if(!span.Contains(loc.Span))
                    newEpseCode.Add(loc);
            }
            epseCode = newEpseCode.ToArray();
        }

        /// <summary>
        /// Returns the first location whose span equals the call's span exactly, or null if none
        /// does.
        /// </summary>
        private ElementLocationWithModel<SideEffectCallModel> FindEpseLocation(ExpressionPurity expressionPurity)
        {
            foreach(var location in epseCode)
            {
                if(location.Span == expressionPurity.ExpressionSpan)
                    return location;
            }
            return null;
        }

        /// <summary>
        /// Clears the value but redraws only when HasValue actually changed. A node that had no
        /// value is not redrawn.
        /// </summary>
        public void ClearValue(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            if(!CanBeVisualized)
                return;
            var hasValue = Expression.Evaluation.HasValue;
            Expression.Evaluation.ClearValue();
            if(hasValue != Expression.Evaluation.HasValue)
                UpdateVisualInfo(visualInfoFactory, optionsProvider);
        }

        void State_FocusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(focusChanged);
        }

        private void ParentState_CanDisplayChildrenChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(isVisibleChanged);
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Re-links each non-nested child's ParentInfo to this node's current info, which may have
        /// just been replaced. It then raises VisualInfoChanged and an IsVisible notification.
        /// </summary>
        private void OnVisualInfoChanged(EventArgs e)
        {
            if(HasChildren)
            {
                foreach(var child in children)
                {
                    if(child?.VisualInfo != null && !child.IsNestedTopNode)
                        child.VisualInfo.ParentInfo = VisualInfo;
                }
            }
            VisualInfoChanged?.Invoke(this, e);
            OnPropertyChanged(isVisibleChanged);
        }

        private void CreateVisualInfoCore(IVisualInfoFactory visualInfoFactory, IOptionsProvider optionsProvider)
        {
            // Passes the current epseCode array, formatted value and parent state to the factory.
            // Nested top nodes are not linked to the parent's info.
            visualInfo = visualInfoFactory.CreateExpressionVisualInfo(optionsProvider, formattableValue, additionalData, buffer, this, Expression, Level, IsNestedTopNode, State, Parent?.State, Location, epseCode);
            if(Parent != null && !IsNestedTopNode)
            {
                VisualInfo.ParentInfo = Parent.VisualInfo;
            }
        }

        private void RemoveVisualInfoCore()
        {
            // An empty placeholder at the node's location, which IsEmpty checks treat as "no
            // visual info".
            visualInfo = new ElementVisualInfo(Location);
        }
    }
}

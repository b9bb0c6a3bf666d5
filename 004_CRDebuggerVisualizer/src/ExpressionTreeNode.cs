/*
 * Models one expression in a tree of evaluated expressions: it keeps the expression's description,
 * its evaluation result, its boolean conclusiveness, its focus and mouse-over state, and its
 * location bound to editor code, and it builds an ElementVisualInfo from them. A node is usually
 * bound to code, then evaluated through an IExpressionEvaluator, and its visuals are rebuilt only
 * when the value, evaluated flag or modified flag actually changes. CreateVisualInfo and
 * RemoveVisualInfo switch a node between shown and hidden, and UpdateVisualInfo rebuilds only
 * nodes that are already shown. ExpressionTreeNodeState holds focus and mouse-over and raises its
 * events only on a real change; the node forwards its FocusChanged and MouseOverChanged
 * subscriptions to that state object. Dispose drops the visuals and unbinds every bound location.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
    {
    /// <summary>
    /// The debugger shows a node by the source code of its result object.
    /// </summary>
    [DebuggerDisplay("{_Value.SourceCode}")]
    internal class ExpressionTreeNode : IDisposable
        {
            #region Fields

                /// <summary>
                /// Supplies the range, the line ranges, the repeated-code decorations, the
                /// read-only flag and the lock flags used when building visuals.
                /// </summary>
                ExpressionInfo _ExpressionInfo;
                /// <summary>
                /// Any value other than NotConclusive counts as partially conclusive when the value
                /// is formatted and when visuals are built.
                /// </summary>
                BooleanConclusiveness _BooleanConclusive;

                /// <summary>
                /// The same state instance is passed to the visual info factory, so focus and
                /// mouse-over changes made through it are seen by the visuals as well.
                /// </summary>
                ExpressionTreeNodeState _State;
                ExpressionTreeNodeLocation _Location;

            // Expression evaluation properties
                ExpressionDecor[] _EpseCode;
                /// <summary>
                /// Null until visuals are first created; RemoveVisualInfo replaces it with a bare
                /// ElementVisualInfo built from the location, not with null, so IsVisible then
                /// depends on IsEmpty.
                /// </summary>
                ElementVisualInfo _VisualInfo;
                IExpressionResult _Value;
                /// <summary>
                /// Cached formatted value; null means CreateVisualInfoCore must format the value
                /// again before building visuals.
                /// </summary>
                IEnumerable<FormattedString> _FormattedValue;

            // Tree nesting
                int _Level;
                /// <summary>
                /// Depth counted from the root, which is 1; Level differs from it only for a nested
                /// top node, whose Level restarts at 1.
                /// </summary>
                int _NestingLevel;
                bool _IsNestedTopNode;

            // Expansion
                bool _Expanded;

            #endregion Fields

            #region Ctors

            /// <summary>
            /// Takes the nesting from the parent's Level, not its NestingLevel: under a parent with
            /// Level 2 the node gets NestingLevel 3, and Level 1 if the expression is a valid
            /// nested top expression, otherwise 3.
            /// </summary>
            internal ExpressionTreeNode(ExpressionTreeNode parent, ExpressionInfo expression, IExpressionResult value, IEnumerable<ExpressionDecor> epseCallRanges)
                {
                this._Expanded = false;

                this._IsNestedTopNode = (parent != null) && expression.IsValidNestedTopExpression;
                this._NestingLevel = parent != null ? parent.Level + 1 : 1;
                this._Level = _IsNestedTopNode ? 1 : _NestingLevel;

                this.Parent = parent;
                this._ExpressionInfo = expression;
                this._BooleanConclusive = BooleanConclusiveness.NotConclusive;

                this._State = new ExpressionTreeNodeState()
                    {
                    Focus = ExpressionTreeNodeFocus.NotFocused,
                    };

                // A null decoration list becomes the shared empty set, so _EpseCode is never null
                // here and IsPure, Evaluate and ClearEpse can read its Length directly.
                epseCallRanges = epseCallRanges ?? ExpressionDecor.EmptyDecors;
                this._EpseCode = epseCallRanges.ToArray();
                this._Value = value;

                // The line ranges are copied into an array once, so the location keeps the lines
                // known at construction.
                this._Location = new ExpressionTreeNodeLocation(expression.Range, expression.LineRanges.ToArray());
                }

            /// <summary>
            /// Builds a node from explicit conclusiveness, focus and a single range; the location
            /// gets one line entry whose ranges are all that range. Such a node is never a nested
            /// top node, so Level equals NestingLevel.
            /// </summary>
            internal ExpressionTreeNode(ExpressionTreeNode parent,
                                        ExpressionInfo expression,
                                        IExpressionResult value,
                                        BooleanConclusiveness booleanConclusive,
                                        ExpressionTreeNodeFocus focus,
                                        SourceRange range,
                                        ExpressionDecor[] epseCode)
                {
                this._ExpressionInfo = expression;
                this._BooleanConclusive = booleanConclusive;

                this._State = new ExpressionTreeNodeState()
                    {
                    Focus = focus,
                    };

                this._Location = new ExpressionTreeNodeLocation(range, new ExpressionLineLocation[] { new ExpressionLineLocation(range, range, range, SourceRange.Empty) });

                this._EpseCode = epseCode;
                this._Value = value;

                this._NestingLevel = parent != null ? parent.Level + 1 : 1;
                // Going through the Level setter calls UpdateVisualInfo, which returns at once
                // because no visuals exist yet.
                this.Level = _NestingLevel;
                this.Parent = parent;
                }
            #endregion Ctors

            #region Events
            /// <summary>
            /// Raised after visuals are created, removed or rebuilt.
            /// </summary>
            public event EventHandler VisualInfoChanged;

            /// <summary>
            /// Subscriptions go straight to the result object, so handlers see changes raised by
            /// the result itself.
            /// </summary>
            public event EventHandler ValueChanged
                {
                add { _Value.Changed += value; }
                remove { _Value.Changed -= value; }
                }

            /// <summary>
            /// Handlers run only when the focus value really changes, because the state object
            /// ignores assignments of the same value.
            /// </summary>
            public event EventHandler FocusChanged
                {
                add { _State.FocusChanged += value; }
                remove { _State.FocusChanged -= value; }
                }

            public event EventHandler MouseOverChanged
                {
                add { _State.MouseOverChanged += value; }
                remove { _State.MouseOverChanged -= value; }
                }

            #endregion Events

            #region Properties

            /// <summary>
            /// Every assignment rebuilds the visuals of a shown node, keeping the cached formatted
            /// value.
            /// </summary>
            public int Level
                {
                get { return _Level; }
                set
                    {
                    _Level = value;
                    UpdateVisualInfo(false);
                    }
                }

            public int NestingLevel { get { return _NestingLevel; } }

            public bool IsNestedTopNode { get { return _IsNestedTopNode; } }

            public SourceRange Range { get { return _Location.Range; } }

            internal ExpressionTreeNodeLocation Location { get { return _Location; } }

            public IEnumerable<SourceRange> LineRanges { get { return _Location.LineRanges; } }

            /// <summary>
            /// A location with more than one line entry spans several lines.
            /// </summary>
            public bool IsMultiline { get { return _Location.LineCount > 1; } }

            /// <summary>
            /// A location without line entries has nothing to draw; Evaluate and ClearValue then do
            /// nothing.
            /// </summary>
            public bool CanBeVisualized { get { return _Location.LineCount > 0; } }

            public bool CanChangeValue { get { return _ExpressionInfo.CanChangeValue; } }

            public bool IsEvaluated { get { return _Value.IsEvaluated; } }

            public bool EvaluatedWithError { get { return _Value.EvaluatedWithError; } }

            public bool EvaluationThrewException { get { return _Value.EvaluationThrewException; } }

            public string EvaluatedType { get { return _Value.Type; } }

            public string EvaluatedClrType { get { return _Value.ClrType; } }

            public string EvaluatedValue { get { return _Value.Value; } }

            public bool IsEvaluatedValueModified { get { return _Value.IsModified; } }

            public bool EvaluationWaitingForSecondPhase { get { return _Value.EvaluationWaitingForSecondPhase; } }

            public bool EvaluationDependsOnParent { get { return _Value.EvaluationDependsOnParent; } }

            public bool IsBooleanTrueValue { get { return _Value.IsBooleanTrueValue; } }

            public bool IsBooleanFalseValue { get { return _Value.IsBooleanFalseValue; } }

            public bool IsComplexBooleanExpression { get { return _ExpressionInfo.IsComplexBooleanExpression; } }

            /// <summary>
            /// True at the root of a chain of complex boolean expressions: either there is no
            /// parent or the parent is not itself complex boolean.
            /// </summary>
            public bool IsTopComplexBooleanExpression { get { return IsComplexBooleanExpression && ((Parent == null) || !Parent.IsComplexBooleanExpression); } }

            /// <summary>
            /// Reformats the value only when the value crosses the NotConclusive boundary; moving
            /// between two conclusive values rebuilds the visuals but keeps the formatted text.
            /// </summary>
            public BooleanConclusiveness BooleanConclusive
                {
                get { return _BooleanConclusive; }
                set
                    {
                    if (value == _BooleanConclusive)
                        return;

                    var oldPartiallyConclusive = _BooleanConclusive != BooleanConclusiveness.NotConclusive;
                    _BooleanConclusive = value;
                    var newPartiallyConclusive = _BooleanConclusive != BooleanConclusiveness.NotConclusive;
                    UpdateVisualInfo(oldPartiallyConclusive != newPartiallyConclusive);
                    }
                }

            public OperatorFamily OperatorFamily { get { return _ExpressionInfo.OperatorFamily; } }

            public string SourceCode { get { return _ExpressionInfo.SourceCode; } }

            /// <summary>
            /// A node with no epse decorations counts as pure, and only pure nodes are evaluated
            /// with side effects allowed.
            /// </summary>
            public bool IsPure { get { return _EpseCode.Length == 0; } }

            public ElementVisualInfo VisualInfo { get { return _VisualInfo; } }

            public ExpressionTreeNodeFocus Focus
                {
                get { return _State.Focus; }
                set
                    {
                    _State.Focus = value;
                    UpdateVisualInfo(false);
                    }
                }

            /// <summary>
            /// Focusable only once visuals exist and contain an ExpressionValueAdornment.
            /// </summary>
            public bool IsFocusable { get { return _VisualInfo != null ? _VisualInfo.Adornments.Any(adornment => adornment is ExpressionValueAdornment) : false; } }

            public bool IsVisible { get { return (_VisualInfo != null) && !_VisualInfo.IsEmpty; } }

            public ExpressionTreeNode Parent { get; private set; }

            /// <summary>
            /// Walks parent links up to the root; a node without a parent returns itself.
            /// </summary>
            public ExpressionTreeNode TopParent
                {
                get
                    {
                    var parent = this;
                    while (parent.Parent != null)
                        parent = parent.Parent;
                    return parent;
                    }
                }

            #endregion Properties

            #region Methods

            /// <summary>
            /// Walks the ancestors until it meets the given node or the root; the node itself is
            /// not checked, and a null argument yields true because the walk always reaches a null
            /// parent.
            /// </summary>
            public bool HasAsParent(ExpressionTreeNode parent)
                {
                var p = this;
                while ((p.Parent != null) && (p.Parent != parent))
                    p = p.Parent;
                return p.Parent == parent;
                }

            #endregion Methods

            #region IDisposable Implementation

            /// <summary>
            /// Drops the visuals without raising VisualInfoChanged, then unbinds the own location
            /// and every decoration location.
            /// </summary>
            public void Dispose()
                {
                _VisualInfo = null;
                UnbindFromCode();
                }

            #endregion IDisposable Implementation

            #region Internal Methods

            /// <summary>
            /// Only sets the flag; the expanded layout appears at the next visual build, such as
            /// UpdateVisualInfo.
            /// </summary>
            public void Expand()
                {
                _Expanded = true;
                }

            public void Collapse()
                {
                _Expanded = false;
                }

            /// <summary>
            /// Does nothing for a node that is already shown, so it never replaces visuals that
            /// exist.
            /// </summary>
            public void CreateVisualInfo()
                {
                if (IsVisible) return;
                CreateVisualInfoCore();
                OnVisualInfoChanged(EventArgs.Empty);
                }

            /// <summary>
            /// A hidden node is left as it is and no event is raised.
            /// </summary>
            public void RemoveVisualInfo()
                {
                if (!IsVisible) return;

                RemoveVisualInfoCore();
                OnVisualInfoChanged(EventArgs.Empty);
                }

            /// <summary>
            /// Hidden nodes stay hidden; passing true drops the cached text so CreateVisualInfoCore
            /// formats the value again.
            /// </summary>
            public void UpdateVisualInfo(bool formatDisplayValue)
                {
                if (!IsVisible) return;

                _VisualInfo = null;
                if (formatDisplayValue)
                    _FormattedValue = null;
                CreateVisualInfoCore();
                OnVisualInfoChanged(EventArgs.Empty);
                }

            private void UpdateFormattedValue()
                {
                // Formats with the current color options and marks the text as partially
                // conclusive for any value other than NotConclusive.
                _FormattedValue = _Value.Format(Options.ColorOptions.Current, BooleanConclusive != BooleanConclusiveness.NotConclusive);
                }

            /// <summary>
            /// Copies the result only from a node covering exactly the same range; a null node or
            /// another range is ignored.
            /// </summary>
            public void CopyValueFrom(ExpressionTreeNode node)
                {
                if (node == null || node.Range != this.Range)
                    return;
                _Value.Initialize(node._Value);
                }

            /// <summary>
            /// Snapshots value, evaluated flag and modified flag beforehand so visuals are rebuilt
            /// only if one of them changes.
            /// </summary>
            public void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason)
                {
                if (!CanBeVisualized) return;

                var prevValue = _Value.Value;
                var prevEvaluated = _Value.IsEvaluated;
                var prevModified = _Value.IsModified;

                var options = EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames;

                // Side effects are allowed only when the node has no epse decorations.
                if (_EpseCode.Length == 0)
                    options |= EvaluationOptions.AllowSideEffects;

                _Value.Evaluate(evaluator, vsDebugger, cache, reason, options);

                // Epse code can be evaluated only once! Then we force clear it in every case but manual single node refresh!
                // For refreshing epse code as a part of complex code fragment, we use epse refresh.
                if (_Value.IsEvaluated && _EpseCode.Length != 0 && reason != EvaluateExpressionReason.ManualRefresh)
                    {
                    foreach (var decor in _EpseCode)
                        decor.Location.UnbindFromCode();
                    _EpseCode = ExpressionDecor.EmptyDecors;
                    }

                // Rebuilds with reformatting, since the displayed text depends on the new value.
                if (prevEvaluated != _Value.IsEvaluated || prevValue != _Value.Value || prevModified != _Value.IsModified)
                    UpdateVisualInfo(true);
                }

            /// <summary>
            /// Returns early when no decoration lies inside the range, so no new array is built;
            /// decorations inside the range that cannot be cleared are kept.
            /// </summary>
            public void ClearEpse(SourceRange range)
                {
                if (!_EpseCode.Any(decor => range.Contains(decor.Location.Range)))
                    return;

                var newEpseCode = new List<ExpressionDecor>(_EpseCode.Length);

                foreach (var decor in _EpseCode)
                    {
                    if (decor.CanBeCleared && range.Contains(decor.Location.Range))
                        decor.Location.UnbindFromCode();
                    else
                        newEpseCode.Add(decor);
                    }

                _EpseCode = newEpseCode.ToArray();
                }

            /// <summary>
            /// Rebuilds visuals only if clearing changed the evaluated flag.
            /// </summary>
            public void ClearValue()
                {
                if (!CanBeVisualized) return;

                var prevEvaluated = _Value.IsEvaluated;

                _Value.Clear();

                if (prevEvaluated != _Value.IsEvaluated)
                    UpdateVisualInfo(true);
                }

            /// <summary>
            /// Binds the own location, then every repeated-code and epse decoration, through the
            /// same factory; UnbindFromCode undoes the same three groups.
            /// </summary>
            public void BindToCode(IDisposableEditPointFactory editPointFactory)
                {
                _Location.BindToCode(editPointFactory);

                foreach (var decor in _ExpressionInfo.RepeatedCode)
                    decor.Location.BindToCode(editPointFactory);
                foreach (var decor in _EpseCode)
                    decor.Location.BindToCode(editPointFactory);
                }

            public void UnbindFromCode()
                {
                _Location.UnbindFromCode();

                foreach (var decor in _ExpressionInfo.RepeatedCode)
                    decor.Location.UnbindFromCode();
                foreach (var decor in _EpseCode)
                    decor.Location.UnbindFromCode();
                }

            #endregion Internal Methods

            #region Private Methods

            /// <summary>
            /// Raised with the node as sender.
            /// </summary>
            void OnVisualInfoChanged(EventArgs e)
                {
                if (VisualInfoChanged != null)
                    VisualInfoChanged(this, e);
                }

            /// <summary>
            /// Formats lazily, then builds visuals; the expanded layout with repeated-code
            /// decorations is used only when expanded and Level equals NestingLevel, which a nested
            /// top node never meets because its Level is 1 and its NestingLevel at least 2.
            /// </summary>
            private void CreateVisualInfoCore()
                {
                if (_FormattedValue == null)
                    UpdateFormattedValue();
                if ((Level == NestingLevel) && _Expanded)
                    _VisualInfo = VisualInfoFactory.CreateExpressionVisualInfo(_Value, Level, _FormattedValue, _State, _Location,
                                                                             _ExpressionInfo.RepeatedCode.ToArray(), _EpseCode,
                                                                             BooleanConclusive != BooleanConclusiveness.NotConclusive,
                                                                             _ExpressionInfo.IsInReadOnlyCode,
                                                                             _ExpressionInfo.LockLeft, _ExpressionInfo.LockRight);
                else
                    _VisualInfo = VisualInfoFactory.CreateExpressionVisualInfo(_Value, Level, _FormattedValue, _State, _Location,
                                                                               _EpseCode, BooleanConclusive != BooleanConclusiveness.NotConclusive,
                                                                               _ExpressionInfo.IsInReadOnlyCode,
                                                                               _ExpressionInfo.LockLeft, _ExpressionInfo.LockRight);
                // Links to the parent's visuals except for nested top nodes; if the parent has no
                // visuals yet, the link is null.
                if (Parent != null && !IsNestedTopNode)
                    _VisualInfo.ParentInfo = Parent.VisualInfo;
                }

            /// <summary>
            /// Keeps only the location, so the node remains tied to its code while showing nothing.
            /// </summary>
            private void RemoveVisualInfoCore()
                {
                _VisualInfo = new ElementVisualInfo(_Location);
                }

            #endregion Private Methods
        }

    /// <summary>
    /// Holds focus and mouse-over for one node and raises an event on each real change; the same
    /// instance is shared with the node's visuals.
    /// </summary>
    internal class ExpressionTreeNodeState
        {
        private ExpressionTreeNodeFocus _Focus;
        private bool _MouseOver;

        public event EventHandler FocusChanged;
        public event EventHandler MouseOverChanged;
        
        protected virtual void OnFocusChanged(EventArgs e)
            {
            if (FocusChanged != null)
                FocusChanged(this, e);
            }

        protected virtual void OnMouseOverChanged(EventArgs e)
            {
            if (MouseOverChanged != null)
                MouseOverChanged(this, e);
            }

        /// <summary>
        /// Assigning the current value raises nothing.
        /// </summary>
        public bool MouseOver
            {
            get { return _MouseOver; }
            set 
                {
                if (_MouseOver == value)
                    return;
                _MouseOver = value;
                OnMouseOverChanged(EventArgs.Empty);
                }
            }

        /// <summary>
        /// Assigning the current focus raises nothing, so repeated Focus assignments on the node do
        /// not fire FocusChanged.
        /// </summary>
        public ExpressionTreeNodeFocus Focus
            {
            get { return _Focus; }
            set
                {
                if (_Focus == value)
                    return;
                _Focus = value;
                OnFocusChanged(EventArgs.Empty);
                }
            }
        }
    }

/*
 * Holds one variable shown while debugging: the value to evaluate, its source ranges bound to the
 * editor document, flags for the kind of declaration, and the visual info that draws the value
 * beside the code. FromVariable builds it from a parsed variable, and Evaluate refreshes the value
 * and rebuilds any display already shown. Formatted text is cached and rebuilt only after it is
 * cleared. _VisualInfo moves between null, a ranges-only object after removal, and a full value
 * display. Dispose drops the display and unbinds the ranges from the document.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using SourcePoint = DevExpress.CodeRush.StructuralParser.SourcePoint;
using SourceRange = DevExpress.CodeRush.StructuralParser.SourceRange;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    [DebuggerDisplay("{_Value.EvaluatedCode}")]
    internal partial class DebugLocalInfo : IDisposable
    {
        readonly IExpressionResult _Value;
        readonly VariableLocation _Ranges;
        readonly bool _LockLeft;
        readonly bool _LockRight;

        /// <summary>
        /// Cached display text. Null means it must be formatted again from _Value, with the current
        /// color options, before the next display is built.
        /// </summary>
        IEnumerable<FormattedString> _FormattedValue;
        /// <summary>
        /// Null until a display is first created. IsVisible needs it to be non-null and not empty.
        /// </summary>
        ElementVisualInfo _VisualInfo;

        /// <summary>
        /// Returns null when either argument is null. The declared type becomes a CLR type name
        /// through the declaration cache and the debugger's language. For a variable declared by a
        /// catch clause, the engine's exception variable name is evaluated in place of the declared
        /// name when the engine supports one.
        /// </summary>
        public static DebugLocalInfo FromVariable(BaseVariable variable, IDebuggerContext context)
        {
            if (variable == null || context == null)
                return null;

            IDeclarationCache cache = context.GetDeclarationCache();
            string clrTypeName = TypeNameUtils.GetClrName(variable.MemberTypeReference, cache, context.VSDebugger.Language);

            string variableName = variable.Name;
            IVSDebuggerEngine engine = context.VSDebugger;
            if ((variable.Parent is Catch) && engine.SupportsExceptionVariable)
                variableName = engine.ExceptionVariableName;

            var value = new VariableResult(variableName, clrTypeName, true);
            return new DebugLocalInfo(context.TextDocument, variable, value);
        }

        /// <summary>
        /// The variable's kind is read from where it is declared; the value's ranges are bound to
        /// the document, so they follow its edits. An initialized variable's value keeps to the
        /// left of its initializer (its right side is locked), as an assignment target's does.
        /// </summary>
        DebugLocalInfo(TextDocument document, BaseVariable variable, IExpressionResult value)
        {
            _Value = value;
            _Ranges = new VariableLocation(variable);
            Name = variable.Name;
            LanguageElement parent = variable.Parent;

            Param param = variable as Param;
            IsParam = param != null;
            if (param != null)
            {
                IsOutParam = param.Direction == ArgumentDirection.Out;
                IsReferenceParam = param.Direction == ArgumentDirection.Ref;
                LambdaExpression lambda = parent as LambdaExpression;
                IsExpressionLambdaParam = lambda != null && lambda.Expression != null;
                IsStatementLambdaParam = parent is AnonymousMethodExpression && !IsExpressionLambdaParam;
                IHasBlock owner = parent as IHasBlock;
                BlockStartOfParamOwner = owner != null ? owner.BlockStart : SourceRange.Empty;
            }
            IsQueryIdent = variable is QueryIdent;
            IsInExpressionQueryIdent = IsQueryIdent && parent is InExpression;
            IsLetExpressionQueryIdent = IsQueryIdent && parent is LetExpression;
            ForEach forEach = parent as ForEach;
            // Only the foreach loop variable counts; other variables whose parent is the ForEach
            // do not.
            IsForeachIterator = forEach != null && forEach.LoopVariable == variable;
            IsInReadOnlyCode = variable.IsInReadOnlyCode();

            InitializedVariable initialized = variable as InitializedVariable;
            _LockLeft = false;
            _LockRight = initialized != null && initialized.Expression != null;

            BindToCode(document);
        }

        public string Name { get; private set; }
        public SourceRange Range
        {
            get { return _Ranges.Range; }
        }
        public SourceRange NameRange
        {
            get { return _Ranges.NameRange; }
        }
        public bool IsParam { get; private set;}
        public bool IsOutParam { get; private set;}
        public bool IsReferenceParam { get; private set; }
        public bool IsExpressionLambdaParam { get; private set; }
        public bool IsStatementLambdaParam { get; private set; }
        public bool IsQueryIdent { get; private set; }
        public bool IsInExpressionQueryIdent { get; private set; }
        public bool IsLetExpressionQueryIdent { get; private set; }
        public bool IsForeachIterator { get; private set; }
        public bool IsInReadOnlyCode { get; private set; }

        public SourceRange BlockStartOfParamOwner { get; private set; }
        public IExpressionResult Value
        {
            get { return _Value; }
        }
        public ElementVisualInfo VisualInfo
        {
            get { return _VisualInfo; }
        }
        public bool IsVisible
        {
            get { return _VisualInfo != null && !_VisualInfo.IsEmpty; }
        }
        
        /// <summary>
        /// _VisualInfo is cleared first, so the RemoveVisualInfo call inside UnbindFromCode finds
        /// nothing visible and returns at once. Only the ranges are then unbound.
        /// </summary>
        public void Dispose()
        {
            _VisualInfo = null;
            UnbindFromCode();
        }
        /// <summary>
        /// Evaluation always allows ToString calls and uses CLR type names. Passing true afterwards
        /// discards the cached text, so a shown value is redrawn with the new result while a hidden
        /// one stays hidden.
        /// </summary>
        public void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache,
            EvaluateExpressionReason reason)
        {
            Value.Evaluate(evaluator, vsDebugger, cache, reason, EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames);
            UpdateVisualInfo(true);
        }
        /// <summary>
        /// Copies an earlier value only when the other info covers exactly the same source range. A
        /// null info, or one at a different range, is ignored.
        /// </summary>
        public void CopyValueFrom(DebugLocalInfo info)
        {
            if ((info == null) || (info.Range != Range))
                return;

            _Value.Initialize(info.Value);
        }
        void UpdateFormattedValue()
        {
            _FormattedValue = _Value.Format(Options.ColorOptions.Current);
        }

        /// <summary>
        /// Does nothing when a non-empty display already exists, so repeated calls do not rebuild
        /// it.
        /// </summary>
        public void CreateVisualInfo()
        {
            if (IsVisible)
                return;

            CreateVisualInfoCore();
        }
        public void RemoveVisualInfo()
        {
            if (!IsVisible)
                return;

            RemoveVisualInfoCore();
        }
        /// <summary>
        /// The cached text can be dropped even while hidden, so the next CreateVisualInfo formats
        /// afresh. A rebuild happens only when the value is currently shown.
        /// </summary>
        public void UpdateVisualInfo(bool formatDisplayValue)
        {
            if (formatDisplayValue)
                _FormattedValue = null;

            if (!IsVisible)
                return;

            _VisualInfo = null;
            CreateVisualInfoCore();
        }
        void CreateVisualInfoCore()
        {
            if (_FormattedValue == null)
                UpdateFormattedValue();

            _VisualInfo = VisualInfoFactory.CreateVariableVisualInfo(_Value, _FormattedValue, _Ranges, IsInReadOnlyCode, _LockLeft, _LockRight);
        }
        void RemoveVisualInfoCore()
        {
            // Removal leaves an info holding only the ranges rather than null.
            _VisualInfo = new ElementVisualInfo(_Ranges);
        }

        void BindToCode(TextDocument document)
        {
            // Without a document the ranges stay unbound.
            if (document != null)
                _Ranges.BindToCode(document);
        }
        void UnbindFromCode()
        {
            RemoveVisualInfo();
            _Ranges.UnbindFromCode();
        }
    }
}

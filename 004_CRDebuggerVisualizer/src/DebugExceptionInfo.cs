/*
 * Tracks the exception caught by a catch block while debugging, together with the visual info
 * drawn for it in the editor. FromCatch reads the catch variable's CLR type name and name, plus
 * the debugger's exception variable name when the engine supports it, and the constructor binds
 * the catch's source ranges to the open document. Evaluate fills in the value through the debugger
 * and then refreshes the visuals. The formatted text is cached and rebuilt lazily whenever visual
 * info is created. Dispose drops the visual info and unbinds the ranges.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;

namespace CR_DebuggerVisualizer
{
    internal class DebugExceptionInfo : IDisposable
    {
        private readonly IExpressionResult _Value;
        private readonly ExceptionLocation _Ranges;
        private IEnumerable<FormattedString> _FormattedValue;
        private ElementVisualInfo _VisualInfo;

        /// <summary>
        /// Name stays null when the catch variable is not a BaseVariable; the location is still
        /// built, with a null variable.
        /// </summary>
        private DebugExceptionInfo(TextDocument document, Catch catchElement, IExpressionResult value)
        {
            _Value = value;
            BaseVariable variable = catchElement.ExceptionVariable as BaseVariable;
            if (variable != null)
                Name = variable.Name;
            _Ranges = new ExceptionLocation(catchElement, variable);

            BindToCode(document);
        }

        /// <summary>
        /// Returns null when either argument is null. For a catch with no BaseVariable, the type
        /// name and variable name stay null.
        /// </summary>
        public static DebugExceptionInfo FromCatch(Catch catchElement, IDebuggerContext context)
        {
            if ((catchElement == null) || (context == null))
            {
                return null;
            }
            string typeName = null;
            string variableName = null;
            string handle = null;
            BaseVariable caughtExceptionVariable = catchElement.ExceptionVariable as BaseVariable;
            if (caughtExceptionVariable != null)
            {
                typeName = TypeNameUtils.GetClrName(caughtExceptionVariable.MemberTypeReference, context.GetDeclarationCache(), context.VSDebugger.Language);
                variableName = caughtExceptionVariable.Name;
            }

            IVSDebuggerEngine target = context.VSDebugger;
            // The handle is set only when the engine exposes an exception variable and is
            // otherwise left null.
            if (target.SupportsExceptionVariable)
            {
                handle = target.ExceptionVariableName;
            }

            ExceptionResult info = new ExceptionResult(variableName, typeName, handle, true);
            return new DebugExceptionInfo(context.TextDocument, catchElement, info);
        }

        public String Name { get; private set; }
        public SourceRange Range { get { return _Ranges.Range; } }
        public SourceRange NameRange { get { return _Ranges.NameRange; } }
        public IExpressionResult Value { get { return _Value; } }
        public ElementVisualInfo VisualInfo { get { return _VisualInfo; } }
        public Boolean IsVisible { get { return ((_VisualInfo != null) && (!_VisualInfo.IsEmpty)); } }

        public void Dispose()
        {
            _VisualInfo = null;
            UnbindFromCode();
        }

        /// <summary>
        /// Evaluation may call ToString on the value and uses CLR type names. The visuals are then
        /// rebuilt with fresh formatting so the new value is shown.
        /// </summary>
        public void Evaluate(IExpressionEvaluator evaluator, IVSDebuggerEngine vsDebugger, IDeclarationCache cache, EvaluateExpressionReason reason)
        {
            Value.Evaluate(evaluator, vsDebugger, cache, reason, EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames);
            UpdateVisualInfo(true);
        }

        private void UpdateFormattedValue()
        {
            _FormattedValue = _Value.Format(Options.ColorOptions.Current);
        }

        public void CreateVisualInfo()
        {
            if (IsVisible)
            {
                return;
            }

            CreateVisualInfoCore();
        }

        public void RemoveVisualInfo()
        {
            if (IsVisible == false)
            {
                return;
            }

            RemoveVisualInfoCore();
        }

        /// <summary>
        /// Passing true discards the cached formatting so the next creation reformats with the
        /// current color options. When nothing is visible, only the cache is cleared, and visuals
        /// are not recreated.
        /// </summary>
        public void UpdateVisualInfo(Boolean formatDisplayValue)
        {
            if (formatDisplayValue)
            {
                _FormattedValue = null;
            }

            if (IsVisible == false)
            {
                return;
            }

            _VisualInfo = null;
            CreateVisualInfoCore();
        }

        /// <summary>
        /// Formats lazily: the cached text is reused until UpdateVisualInfo clears it.
        /// </summary>
        private void CreateVisualInfoCore()
        {
            if (_FormattedValue == null)
            {
                UpdateFormattedValue();
            }

            _VisualInfo = VisualInfoFactory.CreateExceptionVisualInfo(_Value, _FormattedValue, _Ranges);
        }

        /// <summary>
        /// Replaces the info with a bare ElementVisualInfo over the same ranges rather than setting
        /// it to null.
        /// </summary>
        private void RemoveVisualInfoCore()
        {
            _VisualInfo = new ElementVisualInfo(_Ranges);
        }

        /// <summary>
        /// A null document leaves the ranges unbound.
        /// </summary>
        private void BindToCode(TextDocument document)
        {
            if (document != null)
            {
                _Ranges.BindToCode(document);
            }
        }

        /// <summary>
        /// Visual info is removed before the ranges are unbound from the document.
        /// </summary>
        private void UnbindFromCode()
        {
            RemoveVisualInfo();
            _Ranges.UnbindFromCode();
        }
    }
}

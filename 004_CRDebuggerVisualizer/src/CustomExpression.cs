/*
 * Supplies display text for a runtime value from a user template, looked up by the value's base
 * CLR type name. SetExpressions rebuilds the type-to-template map from the enabled default
 * expressions. It keeps a cached qualified form only when that type's template is unchanged.
 * CheckAvailability enables the provider when a non-null value's base type has a template. Apply
 * qualifies that template on first use, caches it and expands it into the display text.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    internal class CustomExpression
    {
        /// <summary>
        /// Maps each base CLR type name to its raw template; only enabled default expressions are
        /// added.
        /// </summary>
        Dictionary<string, string> _Expressions;
        /// <summary>
        /// Cache of qualified templates per type, filled lazily by Apply. A null or whitespace
        /// result is cached as well, so that type is not qualified again while its template stays
        /// the same.
        /// </summary>
        Dictionary<string, string> _QualifiedExpressions;

        public CustomExpression(ExpressionDisplayValueProvider provider)
        {
            _Expressions = new Dictionary<string, string>();
            _QualifiedExpressions = new Dictionary<string, string>();

            provider.ProviderName = "CustomExpression";
            provider.Description = "Displays custom expression defined by user.";
            provider.Register = true;
            provider.Priority = 110;
            
            provider.Apply += Apply;
            provider.CheckAvailability += CheckAvailability;
        }
        
        /// <summary>
        /// Expression set is necessary since it is required for proper qualification (e.g. of root types).
        /// However, expression set can change in between debugger sessions, which means that we have to guard and re-qualify existing
        /// expressions if expressions set changes.
        /// </summary>
        public void SetExpressions(DynamicExpressionList expressions)
        {
            // Copies are taken before clearing so the previous maps can still be consulted inside
            // the loop.
            var oldExpressions = new Dictionary<string, string>(_Expressions);
            var oldQualifiedExpressions = new Dictionary<string, string>(_QualifiedExpressions);
            _Expressions.Clear();
            _QualifiedExpressions.Clear();

            foreach(DynamicExpression expression in expressions)
            {
                if (expression.IsEnabled && expression.IsDefault)
                {
                    // When several entries share a type, the last one wins.
                    _Expressions[expression.Type] = expression.Template;
                    string oldExpression;
                    string oldQualifiedExpression;
                    // The old qualified form is reused only if the same type had exactly the same
                    // template. For example, a template edited from A to B leaves no cache entry,
                    // so Apply qualifies B again.
                    if (oldExpressions.TryGetValue(expression.Type, out oldExpression) && oldExpression == expression.Template && oldQualifiedExpressions.TryGetValue(expression.Type, out oldQualifiedExpression))
                    {
                        _QualifiedExpressions[expression.Type] = oldQualifiedExpression;
                    }
                }
            }
        }

        private void CheckAvailability(CheckExpressionPreviewAvailabilityEventArgs ea)
        {
            if (ea.Context.RuntimeValue.IsNull)
            {
                return;
            }

            string type = DynamicExpressionHelper.GetBaseClrType(ea.Context.RuntimeValue.ClrType);
            if (string.IsNullOrEmpty(type))
            {
                return;
            }

            // Flawed for generic types with multiple type params likes IList`2
            if (_Expressions.ContainsKey(type))
            {
                ea.Available = true;
            }
        }

        private void Apply(GetExpressionDisplayValueEventArgs ea)
        {
            string type = DynamicExpressionHelper.GetBaseClrType(ea.Context.RuntimeValue.ClrType);
            if (string.IsNullOrEmpty(type))
            {
                return;
            }

            string expression;
            if (!_Expressions.TryGetValue(type, out expression))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(expression))
            {
                return;
            }

            string qualifiedExpression;
            if (!_QualifiedExpressions.TryGetValue(type, out qualifiedExpression))
            {
                // Qualification needs the live debug context, which SetExpressions does not have,
                // so it runs here on first display.
                qualifiedExpression = DynamicExpressionHelper.QualifyExpression(ea.Context, type, expression);
                _QualifiedExpressions[type] = qualifiedExpression;
            }

            if (string.IsNullOrWhiteSpace(qualifiedExpression))
            {
                return;
            }

            ea.DisplayText = DynamicExpressionHelper.ExpandExpression(qualifiedExpression, expression, ea.Context, type);
            ea.Handled = true;
        }
    }
}

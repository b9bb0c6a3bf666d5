/*
 * Maps exact expression types to processors. Lookups by instance use the instance's runtime type,
 * not the generic T. Any type without an entry falls back to one shared
 * UnsupportedExpressionProcessor, so lookups never return null.
 */
using System;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    internal class ExpressionProcessorsProvider : IExpressionProcessorsProvider
    {
        public void RegisterExpressionProcessor<T>(IExpressionProcessor processor)
        {
            // Registering the same type again replaces the earlier processor rather than failing.
            _Processors[typeof (T)] = processor;
        }


        public IExpressionProcessor GetExpressionProcessor<T>(T expression)
        {
            IExpressionProcessor processor;
            // The match is on the exact runtime type, so a subclass of a registered type gets the
            // default processor. A null expression throws here.
            if (_Processors.TryGetValue(expression.GetType(), out processor))
            {
                return processor;
            }

            return _Default;
        }


        public IExpressionProcessor GetExpressionProcessor(Type expressionType)
        {
            IExpressionProcessor processor;
            if (_Processors.TryGetValue(expressionType, out processor))
            {
                return processor;
            }

            return _Default;
        }

        /// <summary>
        /// Keyed by exact Type. Derived types need their own entries.
        /// </summary>
        readonly Dictionary<Type, IExpressionProcessor> _Processors = new Dictionary<Type, IExpressionProcessor>();
        readonly IExpressionProcessor _Default = new UnsupportedExpressionProcessor();
    }
}

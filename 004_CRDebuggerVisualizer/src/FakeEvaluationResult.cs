/*
 * Wraps an already known runtime value as an evaluation result that reports success, a value, no
 * side effects, no error and no scope loss, so it can be passed wherever an IEvaluationResult is
 * expected without evaluating anything.
 */
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal class FakeEvaluationResult : IEvaluationResult
    {
        private IRuntimeValue _Value;

        public FakeEvaluationResult(IRuntimeValue value)
        {
            _Value = value;
        }

        public bool EvaluationThrewException
        {
            get { return false; }
        }

        public bool HasSideEffects
        {
            get { return false; }
        }

        public bool HasValue
        {
            get { return true; }
        }

        public bool IsError
        {
            get { return false; }
        }

        public bool IsOutOfScope
        {
            get { return false; }
        }

        public IRuntimeValue Value
        {
            get { return _Value; }
        }
    }
}

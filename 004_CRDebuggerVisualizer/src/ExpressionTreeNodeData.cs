/*
 * Abstract base holding a tree node's expression object and parent code template, both fixed at
 * construction, plus a qualifier flag that can be set later.
 */
namespace CR_DebuggerVisualizer
{
    abstract class ExpressionTreeNodeData
    {
        object _Expression;
        string _ParentCodeTemplate;
        protected ExpressionTreeNodeData(object expression, string parentCodeTemplate)
        {
            _Expression = expression;
            _ParentCodeTemplate = parentCodeTemplate;
        }
        public object Expression { get { return _Expression; } }
        public string ParentCodeTemplate { get { return _ParentCodeTemplate; } }
        public bool IsQualifier { get; set; }
    }
}

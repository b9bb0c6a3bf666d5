using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
    /// <summary>Creates the adornment of an expression's repeated code.</summary>
    class RepeatedExpressionCodeAdornmentFactory : AdornmentFactory
    {
        readonly AdornmentRect _Location;
        readonly string _RepeatedCode;

        public RepeatedExpressionCodeAdornmentFactory(AdornmentRect repeatedCodeLocation, string repeatedCode)
        {
            _Location = repeatedCodeLocation;
            _RepeatedCode = repeatedCode;
        }

        protected override TextDocumentAdornment CreateCore()
        {
            return new RepeatedExpressionCodeAdornment(_Location, _RepeatedCode);
        }
    }
}

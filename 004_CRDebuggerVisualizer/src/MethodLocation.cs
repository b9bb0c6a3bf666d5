using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Acts as IExpressionValueLocation based on a newly created method.
    /// </summary>
    class MethodLocation : LanguageElementLocation, IExpressionValueLocation
    {
        /// <summary>
        /// Every range this location exposes is built from the method name, not the whole body.
        /// </summary>
        private SourceRange _NameRange;

        /// <summary>
        /// Initializes a new instance of the MethodLocation class.
        /// </summary>
        /// <param name="method"></param>
        public MethodLocation(Method method)
            : base(method)
        {
            _NameRange = method.NameRange;
        }

        #region IValueLocation Members

        /// <summary>
        /// Based on method's NameRange.
        /// </summary>
        /// <returns>Returns new instance of SourceRange.</returns>
        public SourceRange NameRange
        {
            get
            {
                // A new copy each time, so callers cannot change the bound range.
                return new SourceRange(_NameRange);
            }
        }

        /// <summary>
        /// Based on method's NameRange.
        /// </summary>
        /// <returns>Returns new instance of SourceRange.</returns>
        public override SourceRange Range
        {
            get
            {
                return new SourceRange(_NameRange);
            }
        }

        /// <summary>
        /// Based on method's NameRange.
        /// </summary>
        /// <returns>Returns new instance of SourceRange.</returns>
        public SourceRange PreferredRange
        {
            get
            {
                return new SourceRange(_NameRange);
            }
        }

        /// <summary>
        /// Based on method's NameRange.
        /// </summary>
        /// <returns>Returns new instance of SourceRange.</returns>
        public SourceRange SafeRange
        {
            get
            {
                return new SourceRange(_NameRange);
            }
        }

        /// <summary>
        /// Based on method's NameRange.
        /// </summary>
        /// <returns>Returns new instance of SourceRange.</returns>
        public SourceRange VariableDeclarationRange
        {
            get
            {
                return new SourceRange(_NameRange);
            }
        }
        #endregion

        public override void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            base.BindToCode(editPointFactory);
            // The name range is bound too so it follows edits; UnbindFromCode removes it in the
            // reverse order.
            _NameRange.BindToCode(editPointFactory);
        }

        public override void UnbindFromCode()
        {
            _NameRange.RemoveAllBindings();
            base.UnbindFromCode();
        }
    }
}

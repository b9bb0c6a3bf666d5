namespace DevExpress.CodeRush.Core
{
    public partial class Parameter
    {
        object _OriginalValue;
        /// <summary>
        /// The value as the last call gave it, before its type parsed it (the text of a context's
        /// parameter, e.g. "2.5"); null when the call passed none.
        /// </summary>
        public object OriginalValue
        {
            get { return _OriginalValue; }
        }
    }
}

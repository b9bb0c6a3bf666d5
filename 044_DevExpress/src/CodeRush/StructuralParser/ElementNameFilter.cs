/*
 * Filters elements by name: a null element never passes, and any other element passes when
 * LiteModelUtils.NamesMatch accepts it for the stored name and the two matching flags. The name
 * and flags are fixed at construction and exposed read-only.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    public class ElementNameFilter : ElementFilterBase
    {
        string _Name;
        bool _IsCaseSensitive;
        bool _UseTypeArguments;
        #region Ctor
        /// <summary>
        /// Defaults to case-sensitive matching that also uses type arguments.
        /// </summary>
        public ElementNameFilter(string name) : this(name, true, true)
        { }
        public ElementNameFilter(string name, bool isCaseSensitive)
            : this(name, isCaseSensitive, true)
        { }
        public ElementNameFilter(string name, bool isCaseSensitive, bool useTypeArguments)
            : base()
        {
            _Name = name;
            _IsCaseSensitive = isCaseSensitive;
            _UseTypeArguments = useTypeArguments;
        }
        #endregion
        #region Methods
        public override bool Apply(IElement element)
        {
            // A null element is rejected before the name comparison is reached.
            if (element == null)
                return false;
            return LiteModelUtils.NamesMatch(element, Name, IsCaseSensitive, UseTypeArguments);
        }
        #endregion
        #region Properties
        public string Name { get { return _Name; } }
        public bool IsCaseSensitive { get { return _IsCaseSensitive; } }
        public bool UseTypeArguments { get { return _UseTypeArguments; } }
        #endregion
    }
}

/*
 * Carries a request to create a language element of a given type and lets a handler hand back the
 * created element through Result. SetValues sets the requested type and clears any earlier result,
 * so one instance can be refilled for each request.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class CreateLanguageElementEventArgs
    {
        private LanguageElementType _ElementType;
        private LanguageElement _Result;

        public CreateLanguageElementEventArgs()
        {
            _Result = null;
        }

        public CreateLanguageElementEventArgs(LanguageElementType type)
        {
            _ElementType = type;
            _Result = null;
        }

        internal void SetValues(LanguageElementType type)
        {
            _ElementType = type;
            _Result = null;
        }

        public LanguageElementType ElementType { get { return _ElementType; } }
        public LanguageElement Result
        {
            get { return _Result; }
            set
            {
                // Assigning the same reference again returns early, so the field is written only
                // on a change.
                if (_Result == value)
                    return;
                _Result = value;
            }
        }
    }
}

/*
 * Holds a prefix and a suffix with integer offsets, plus optional functions that transform text
 * going into and out of a link. The constructor sets only the two strings, so both offsets start
 * at 0 and both functions start unset. GetInText and GetOutText return text unchanged when their
 * function is unset, so callers can use them unconditionally. HasLinkTextFunctions reports whether
 * at least one function is present.
 */
using System; 

namespace DevExpress.CodeRush.Core
{
    public class LinkedIdentifierAffix
    {
        private string _Prefix, _Suffix;
        private int _PrefixOffset, _SuffixOffset;
        private Func<string, string> _LinkInTextFunc;
        private Func<string, string> _LinkOutTextFunc;

        public LinkedIdentifierAffix(string prefix, string suffix)
        {
            _Prefix = prefix;
            _Suffix = suffix;
        }

        /// <summary>
        /// Virtual, so a subclass can transform text without setting a function; the same applies
        /// to GetOutText.
        /// </summary>
        public virtual string GetInText(string text)
        {
            if (_LinkInTextFunc == null)
                return text;
            return _LinkInTextFunc(text);
        }

        public virtual string GetOutText(string text)
        {
            if (_LinkOutTextFunc == null)
                return text;
            return _LinkOutTextFunc(text);
        }

        public string Prefix { 
            get {
                return _Prefix;
            }
            set {
                _Prefix = value;
            }
        }

        public int PrefixOffset
        {
            get
            {
                return _PrefixOffset;
            }
            set
            {
                _PrefixOffset = value;
            }
        }

        public string Suffix
        {
            get
            {
                return _Suffix;
            }
            set
            {
                _Suffix = value;
            }
        }

        public int SuffixOffset
        {
            get
            {
                return _SuffixOffset;
            }
            set
            {
                _SuffixOffset = value;
            }
        }            

        /// <summary>
        /// True when at least one of the two functions is set, even if the other is null.
        /// </summary>
        public bool HasLinkTextFunctions
        {
            get
            {
                return _LinkInTextFunc != null || _LinkOutTextFunc != null;
            }
        }
        public Func<string, string> LinkInTextFunc
        {
            get
            {
                return _LinkInTextFunc;
            }
            set
            {
                _LinkInTextFunc = value;
            }
        }
        public Func<string, string> LinkOutTextFunc
        {
            get
            {
                return _LinkOutTextFunc;
            }
            set
            {
                _LinkOutTextFunc = value;
            }
        }
    }
}

/*
 * Represents one piece of a template name as matched against typed text. It holds the bit the
 * piece came from, the typed name for it, and, for a dynamic bit, the mnemonic container that
 * chose it. Name falls back from the typed name to the mnemonic and then to the bit name. FullName
 * lays the typed text over the full name, and IsWhole tells whether the typed text covers all of
 * that name.
 */
using System.Text;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    public class TemplatePart
    {
        TemplateBit _TemplateBit;
        string _Name;
        MnemonicContainer _Mnemonic;

        public TemplatePart(TemplateBit templateBit, string name, MnemonicContainer mnemonic)
        {
            _TemplateBit = templateBit;
            _Name = name;
            _Mnemonic = mnemonic;
        }

        public TemplatePart(TemplateBit templateBit, string name)
            : this(templateBit, name, null)
        {
        }

        public MnemonicContainer Mnemonic
        {
            get { return _Mnemonic; }
        }

        /// <summary>
        /// Prefers the typed name. When that is null or empty, a dynamic part returns its mnemonic,
        /// which needs a non-null container. Otherwise it returns the bit name, or null when there
        /// is no bit.
        /// </summary>
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_Name))
                {
                    return _Name;
                }

                if (IsDynamic)
                {
                    return _Mnemonic.Mnemonic;
                }

                if (_TemplateBit == null)
                {
                    return null;
                }

                return _TemplateBit.BitName;
            }
        }

        /// <summary>
        /// Unlike Name, uses the mnemonic or bit name as the base and lays the typed name over it.
        /// </summary>
        public string FullName
        {
            get
            {
                if (IsDynamic)
                {
                    return GetFullOriginalName(_Mnemonic.Mnemonic, _Name);
                }

                if (_TemplateBit == null)
                {
                    return null;
                }

                return GetFullOriginalName(_TemplateBit.BitName, _Name);
            }
        }

        /// <summary>
        /// Takes the leading characters from originalName and the rest from bitName, so the result
        /// has bitName's length. Bit "foreach" with typed "FO" gives "FOreach", and typed text
        /// longer than the bit is cut to the bit's length. When either side is empty, the other is
        /// returned.
        /// </summary>
        string GetFullOriginalName(string bitName, string originalName)
        {
            if (string.IsNullOrEmpty(bitName))
            {
                return originalName;
            }

            if (string.IsNullOrEmpty(originalName))
            {
                return bitName;
            }

            StringBuilder sb = new StringBuilder();
            int originallNameLength = originalName.Length;

            for (int i = 0; i < bitName.Length; i++)
            {
                if (originallNameLength > i)
                {
                    sb.Append(originalName[i]);
                }
                else
                {
                    sb.Append(bitName[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// True when Name is as long as the mnemonic (for a dynamic part) or the bit name. Typed
        /// "fo" against bit "for" is not whole, but "for" is. Only lengths are compared. With no
        /// typed name, Name falls back to the full name, so the part counts as whole.
        /// </summary>
        public bool IsWhole
        {
            get
            {
                if (_TemplateBit == null || string.IsNullOrEmpty(Name))
                {
                    return false;
                }

                int nameLength = Name.Length;


                if (IsDynamic)
                {
                    string bitName = _Mnemonic.Mnemonic;
                    if (string.IsNullOrEmpty(bitName))
                    {
                        return false;
                    }

                    return bitName.Length == nameLength;
                }

                string realName = _TemplateBit.BitName;
                if (string.IsNullOrEmpty(realName))
                {
                    return false;
                }

                return realName.Length == nameLength;
            }

        }

        public TemplateBit TemplateBit
        {
            get { return _TemplateBit; }
        }

        public bool IsCaseSensitive
        {
            get
            {
                if (_TemplateBit == null)
                {
                    return false;
                }
                return _TemplateBit.IsCaseSensitive;
            }
        }

        /// <summary>
        /// False when no bit is set, which sends Name, FullName and IsWhole down the bit-name path.
        /// </summary>
        public bool IsDynamic
        {
            get
            {
                if (_TemplateBit == null)
                {
                    return false;
                }
                return _TemplateBit.IsDynamic;
            }
        }
    }
}

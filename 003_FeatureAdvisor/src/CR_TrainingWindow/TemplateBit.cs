/*
 * Represents one piece of a template name: either literal text built up one character at a time,
 * or a dynamic piece holding a mnemonic collection. A bit is dynamic exactly when Mnemonics is
 * set, and a dynamic bit reports IsCaseSensitive as false whatever value was passed in.
 */
using System.Text;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    public class TemplateBit
    {
        string _BitName;
        MnemonicContainerCollection _Mnemonics;
        bool _IsCaseSensitive;

        private TemplateBit(bool isCaseSesetive)
        {
            // The isCaseSesetive argument is stored as passed by every public
            // constructor.
            this._IsCaseSensitive = isCaseSesetive;
        }

        public TemplateBit(string bitName, bool isCaseSensitive)
            : this(isCaseSensitive)
        {
            this._BitName = bitName;
        }

        public TemplateBit(MnemonicContainerCollection mnemonics, bool isCaseSensitive)
            : this(isCaseSensitive)
        {
            this._Mnemonics = mnemonics;
        }

        /// <summary>
        /// A null name starts as empty, so the first call gives a one-character name, and "ab" plus
        /// 'c' gives "abc". The call also works on a dynamic bit without changing IsDynamic.
        /// </summary>
        public void AddSolidPart(char ch)
        {
            if (this._BitName == null)
                this._BitName = string.Empty;
            StringBuilder buf = new StringBuilder();
            buf.Append(this._BitName);
            buf.Append(ch);
            this._BitName = buf.ToString();
        }

        public bool IsDynamic
        {
            get
            {
                return this._Mnemonics != null;
            }
        }

        public MnemonicContainerCollection Mnemonics
        {
            get
            {
                return this._Mnemonics;
            }
        }

        /// <summary>
        /// Zero when no mnemonics are set, so every literal bit reports 0.
        /// </summary>
        public int MnemonicCount
        {
            get
            {
                if (this._Mnemonics == null)
                    return 0;
                return this._Mnemonics.Count;
            }
        }

        public string BitName
        {
            get
            {
                return this._BitName;
            }
        }

        public bool IsCaseSensitive
        {
            get
            {
                if (IsDynamic)
                    return false;
                return this._IsCaseSensitive;
            }
        }
    }
}

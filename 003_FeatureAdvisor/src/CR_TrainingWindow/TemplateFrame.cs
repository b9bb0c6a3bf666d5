using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using System.Linq;

namespace CR_TrainingWindow
{
    /// <summary>
    /// Candidate ways the typed text can split across a template's bits. Each frame records the
    /// parts taken so far.
    /// </summary>
    class FillTemplateFrames : List<FillTemplateFrame>
    {
        bool getAll;
        public FillTemplateFrames()
        {
        }
        public FillTemplateFrames(string typedPart, bool getAll)
        {
            this.getAll = getAll;
            this.Add(new FillTemplateFrame(typedPart));
        }

        bool GetAll { get { return getAll; } } 

        /// <summary>
        /// Applies the bits in order. When no frame survives a bit, the list is left empty. At the
        /// end, only frames that used up all the typed text remain.
        /// </summary>
        public void AddTemplateBits(TemplateBits templateBits)
        {
            if (templateBits == null)
                return;

            foreach (TemplateBit tb in templateBits)
            {
                FillTemplateFrames newFrames = new FillTemplateFrames();
                foreach (FillTemplateFrame frame in this)
                {
                    // Unless getAll is set, a frame with no typed text left keeps its body as it
                    // is and takes no further bits.
                    if (!GetAll && frame.HasEmptyTypedPart())
                    {
                        newFrames.Add(frame);
                        continue;
                    }

                    FillTemplateFrames newFrame = frame.AddTemplateBit(tb);
                    if (newFrame != null)
                        newFrames.AddRange(newFrame);
                }
                this.Clear();

                if (newFrames == null || newFrames.Count == 0)
                    return;

                this.AddRange(newFrames);
            }

            FillTemplateFrames finishedFrames = new FillTemplateFrames();
            foreach (FillTemplateFrame frame in this)
                if (frame.HasEmptyTypedPart())
                    finishedFrames.Add(frame);
            this.Clear();
            this.AddRange(finishedFrames);
        }
    }

    /// <summary>
    /// One candidate: the typed text not yet matched and the template parts matched so far.
    /// </summary>
    class FillTemplateFrame
    {
        string _TypedTemplatePart;
        TemplatePartColl _TemplateBody;

        public FillTemplateFrame(string typedTemplatePart)
        {
            _TypedTemplatePart = typedTemplatePart;
            this._TemplateBody = new TemplatePartColl();
        }

        /// <summary>
        /// Compares the bit name with the start of the typed text. The body keeps the typed
        /// characters in the user's casing. Example with the case-insensitive bit "for": typed "Fo"
        /// gives body "Fo" and nothing left, and typed "forx" gives body "for" with "x" left. A
        /// mismatch gives null.
        /// </summary>
        private FillTemplateFrames AddSolidPart(TemplateBit tb)
        {
            string solidPart = tb.BitName;
            if (string.IsNullOrEmpty(solidPart))
                return null;

            string newTypedPart = _TypedTemplatePart;
            StringBuilder body = new StringBuilder();
            // With no typed text left, the bit is added with an empty body.
            if (!string.IsNullOrEmpty(newTypedPart))
            {
                for (int i = 0; i < solidPart.Length; i++)
                {
                    if (i >= newTypedPart.Length)
                    {
                        newTypedPart = string.Empty;
                        break;
                    }

                    char ch1 = solidPart[i];
                    char ch2 = newTypedPart[i];
                    if (!tb.IsCaseSensitive)
                    {
                        ch1 = Char.ToLower(ch1);
                        ch2 = Char.ToLower(ch2);
                    }
                    if (ch1 != ch2)
                        return null;

                    body.Append(newTypedPart[i]);
                }

                // Reached only when the loop matched the whole bit, so the typed text is at least
                // as long as the bit name.
                if (!string.IsNullOrEmpty(newTypedPart))
                    newTypedPart = newTypedPart.Remove(0, solidPart.Length);
            }

            var newFillTemplate = new FillTemplateFrame(newTypedPart);
            newFillTemplate._TemplateBody = this._TemplateBody.GetItemsWithinNewInstance();
            newFillTemplate._TemplateBody.Add(new TemplatePart(tb, body.ToString()));

            return new FillTemplateFrames() { newFillTemplate };
        }
        /// <summary>
        /// Yields one frame per mnemonic that agrees with the typed text and drops the mismatching
        /// ones. With no typed text, every mnemonic yields a frame. A null mnemonic list gives
        /// null, and an empty one gives an empty list.
        /// </summary>
        private FillTemplateFrames AddDynamicPart(TemplateBit tb)
        {
            if (tb == null)
                return null;

            MnemonicContainerCollection myDynList = tb.Mnemonics;
            if (myDynList == null)
                return null;

            FillTemplateFrames frames = new FillTemplateFrames();
            foreach (var dynEntry in myDynList)
            {
                string etalonEntry = dynEntry.Mnemonic;
             
                string newTypedPart = _TypedTemplatePart;
                StringBuilder body = new StringBuilder();
                if (!string.IsNullOrEmpty(newTypedPart))
                {
                    bool isDiffult = false;
                    for (int j = etalonEntry.Length, i = 0; i < j; i++)
                    {
                        if (newTypedPart.Length <= i)
                        {
                            newTypedPart = string.Empty;
                            break;
                        }
                        
                        char ch1 = newTypedPart[i];
                        char ch2 = etalonEntry[i];
                        if (!tb.IsCaseSensitive)
                        {
                            ch1 = Char.ToLower(ch1);
                            ch2 = Char.ToLower(ch2);
                        }
                        if (ch1 != ch2)
                        {
                            isDiffult = true; break;
                        }
                        body.Append(newTypedPart[i]);
                    }

                    if (isDiffult)
                        continue;

                    if (newTypedPart != string.Empty)
                   
                        newTypedPart = newTypedPart.Remove(0, etalonEntry.Length);
                }

                var newUnwFrame = new FillTemplateFrame(newTypedPart);
                newUnwFrame._TemplateBody = this._TemplateBody.GetItemsWithinNewInstance();
                newUnwFrame._TemplateBody.Add(new TemplatePart(tb, body.ToString(), dynEntry));

                frames.Add(newUnwFrame);
            }

            return frames;
        }

        public bool HasEmptyTypedPart()
        {
            return string.IsNullOrEmpty(_TypedTemplatePart);
        }

        public FillTemplateFrames AddTemplateBit(TemplateBit tb)
        {
            if (tb.IsDynamic)
                return AddDynamicPart(tb);
            return AddSolidPart(tb);
        }
        public string FullName()
        {
            if (_TemplateBody == null)
                return string.Empty;
            return _TemplateBody.FullName();
        }

        public TemplatePartColl TemplateBody { get { return _TemplateBody; } }
        public bool IsWhole 
        { 
            get 
            {
                if (_TemplateBody == null)
                    return false;
                return _TemplateBody.LastPartIsWhole; 
            } 
        }
    }
}

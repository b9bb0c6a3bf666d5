/*
 * Holds one flagged word: its source range, text, a preview line, the full and short file names,
 * optional suggestions, and flags for repeats and member names. A constructor sets every value,
 * and get-only properties read them back, except IsMemberName, which callers set afterwards. The
 * attributes keep every property but Text and ShortFile out of a property grid, and ShortFile
 * shows there under the caption File.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_SpellChecker
{
    using System.ComponentModel;

    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;

    public class ErrorMarker
    {
        /// <summary>
        /// Chains to the other constructor with isRepeat false, then copies suggestions into a
        /// fresh list, so later changes to the caller's sequence don't reach the marker; a null
        /// sequence makes the List constructor throw.
        /// </summary>
        public ErrorMarker(SourceRange range, string text, string previewText, string file, string shortFile, IEnumerable<string> suggestions)
            : this(range, text, previewText, file, shortFile, false)
        {
            this._Suggestions = new List<string>(suggestions);
       }
        
        /// <summary>
        /// Leaves Suggestions null, so code reading a marker built this way must check before using
        /// the list.
        /// </summary>
        public ErrorMarker(SourceRange range, string text, string previewText, string file, string shortFile, bool isRepeat)
        {
            this._Range = range;
            this._Text = text;
            this._ShortFile = shortFile;
            this._IsRepeat = isRepeat;
            this._PreviewText = previewText;
            this._File = file;
        }

        [Browsable(false)]
        public TextDocumentAdornment Adornment
        {
            get
            {
                // Builds a new adornment around this marker on every read; a caller that needs one
                // instance must keep it.
                return new ErrorHightlightDocumentAdornment(this);
            }
        }

        private bool _IsRepeat;

        private string _Text;

        private List<string> _Suggestions;

        private string _File;
        
        private string _ShortFile;
        
        private SourceRange _Range;


        private string _PreviewText;


        [Browsable(false)]
        public SourceRange Range
        {
            get { return this._Range; }
        }

        [Browsable(false)]
        public List<string> Suggestions
        {
            get
            {
                return this._Suggestions;
            }
        }

        [Browsable(false)]
        public bool IsRepeat
        {
            get
            {
                return this._IsRepeat;
            }
        }

        [Browsable(false)]
        public string PreviewText
        {
            get
            {
                return this._PreviewText;
            }
        }
        
        public string Text
        {
            get
            {
                return this._Text;
            }
        }

        [Browsable(false)]
        public string File
        {
            get
            {
                return this._File;
            }
        }

        [DisplayName("File")]
        public string ShortFile
        {
            get
            {
                return this._ShortFile;
            }
        }

        [Browsable(false)]
        public bool IsMemberName { get; set; }
    }
}

/*
 * Holds one suggestion that a named template or refactoring could have saved keystrokes, along
 * with where it applies: the file, the source ranges, the matched strings and a hash array.
 * AdviceText returns stored text when there is any, otherwise a message built from Name and Type.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor
{
    public class FeatureAdvice
    {
        public FeatureAdvice( string name, FeatureAdviceType type )
        {
            Name = name;
            Type = type;
            IsViewed = false;
        }
        public string Name { get; set; }
        public string FeatureName { get; set; }
        public FeatureAdviceType Type { get; set; }
        public string UserElementCode { get; set; }
        public string LanguageID { get; set; }
        private string _AdviceText = string.Empty;
        public string AdviceText
        {
            get
            {
                // Null or empty stored text falls back to generated text, so setting an empty
                // string restores the default message.
                if( string.IsNullOrEmpty( _AdviceText ) )
                    return GetText();
                return _AdviceText;
            }
            set { _AdviceText = value; }
        }


        string GetText()
        {
            // For a Template named x this yields "Next time save keystrokes with <b>x</b>
            // template"; any type other than Template or Refactoring gives an empty string.
            if( Type == FeatureAdviceType.Template )
                return string.Format( "Next time save keystrokes with <b>{0}</b> template", Name );
            if( Type == FeatureAdviceType.Refactoring )
                return string.Format( "Next time save keystrokes with <b>{0}</b> refactoring", Name );
            return string.Empty;
        }
        public string FileName { get; set; }
        public bool IsViewed { get; set; }

        public long[] BindingHash { get; set; }
        public long BindingHashSumm
        {
            get
            {
                // A null array gives 0; for {3, 5} the result is 8.
                long summ = 0;
                if( BindingHash != null )
                {
                    foreach( long value in BindingHash )
                        summ += value;
                }
                return summ;
            }
        }

        public SourceRange[] BindingRanges { get; set; }
        public string[] BindingStrings { get; set; }

        public bool IsCombinable { get; set; }
        public DevExpress.CodeRush.StructuralParser.LanguageElementType ElementType { get; set; }
        public override string ToString()
        {
            // For example "Template : x <y>", where y is FeatureName.
            return string.Format( "{0} : {1} <{2}>", Type, Name, FeatureName );
        }
    }
}
